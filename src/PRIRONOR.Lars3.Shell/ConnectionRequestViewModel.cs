using System.Threading;
using System.Threading.Tasks;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Core.Properties;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// Asks the user to reconnect the device an activity needs. The request counts as canceled
    /// until a reconnect succeeded, so closing the dialog gives up the step.
    /// </summary>
    public class ConnectionRequestViewModel : Notification
    {
        private readonly ICore _core;

        public ConnectionRequestViewModel(ICore core)
        {
            _core = core;
            Title = CoreText.NoDeviceFound;
            Content = CoreText.CheckInstrumentIfConnected;
        }

        public bool IsCanceled { get; private set; } = true;

        /// <summary>
        /// Reconnects the loaded device, or searches for a device when none is loaded.
        /// </summary>
        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Disconnected)
                await _core.ReconnectAsync(cancellationToken);
            else
                await _core.ConnectAsync(cancellationToken);

            IsCanceled = false;
        }
    }
}
