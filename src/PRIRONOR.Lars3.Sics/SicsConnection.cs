using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// The connection to a SICS balance that a SICS connector found; its processor carries the
    /// commands (see <see cref="SicsClient"/>).
    /// </summary>
    public class SicsConnection : IConnection
    {
        public SicsConnection(DeviceIdentification deviceIdentification, SicsProcessor processor)
        {
            if (deviceIdentification == null) throw new ArgumentNullException(nameof(deviceIdentification));
            if (processor == null) throw new ArgumentNullException(nameof(processor));

            DeviceIdentification = deviceIdentification;
            Processor = processor;
            Processor.ConnectionLost += OnConnectionLost;
        }

        public event EventHandler ConnectionFailed;

        public DeviceIdentification DeviceIdentification { get; }

        public SicsProcessor Processor { get; }

        public Task CloseAsync(CancellationToken cancellationToken)
        {
            Processor.ConnectionLost -= OnConnectionLost;
            return Processor.Disconnect();
        }

        public void Dispose()
        {
            Processor.ConnectionLost -= OnConnectionLost;
            Processor.Dispose();
        }

        private void OnConnectionLost(object sender, EventArgs e)
        {
            ConnectionFailed?.Invoke(this, EventArgs.Empty);
        }
    }
}
