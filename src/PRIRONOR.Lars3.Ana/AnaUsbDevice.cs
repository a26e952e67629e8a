/*
 * Presents the instrument reached over USB as a device object, and passes almost every query and
 * service command to the connection held by the injected core. No connection is stored here. Each
 * forwarded call reads the core's current connection through Connection, so the class always uses
 * whatever connection the core holds at that moment. UpdateContentAsync caches the model name,
 * serial number and instrument info in properties for later reads, and those properties hold no
 * values until it has run.
 */
using PRIRONOR.Lance.Platform.Services;
using PRIRONOR.Lars3.Ana.Connector;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Ana
{
    public class AnaUsbDevice : IAnaUsbDevice
    {
        /// <summary>
        /// The only source of the connection; it is checked for null once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly ICore _core;

        public string BalanceModel { get; private set; }
        public string SerialNumber { get; private set; }
        public InstrumentInfo InstrumentInfo { get; private set; }

        private AnaUsbConnection Connection
        {
            get
            {
                // Read anew on every access. A null connection, or one of another type, fails the
                // as-cast and ends in InvalidOperationException, which ServiceActivity's run loop
                // logs before polling again.
                var connection = _core.Connection as AnaUsbConnection;

                if (connection == null)
                {
                    throw new InvalidOperationException();
                }

                return connection;
            }
        }

        public AnaUsbDevice(ICore core)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            _core = core;
        }

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            // Answers with a fixed string without touching the connection, so it succeeds even
            // when no device is connected.
            return Task.FromResult("Synerex Alnolor");
        }

        public async Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            return await Connection.GetModelNameAsync(cancellationToken);
        }

        public async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return await Connection.GetSerialNumberAsync(cancellationToken);
        }

        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            return null;
        }

        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }

        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            await Connection.CloseAsync(cancellationToken);
        }

        public async Task<bool> EnterServiceAsync(CancellationToken cancellationToken, string userName)
        {
            return await Connection.EnterServiceAsync(cancellationToken, userName);
        }

        public async Task<bool> LeaveServiceAsync(CancellationToken cancellationToken)
        {
            return await Connection.LeaveServiceAsync(cancellationToken);
        }

        public async Task<ServiceState> GetServiceStateAsync(CancellationToken cancellationToken)
        {
            return await Connection.GetServiceStateAsync(cancellationToken);
        }

        public async Task<string[]> GetListOfReportsAsync(CancellationToken cancellationToken)
        {
            return await Connection.GetListOfReportsAsync(cancellationToken);
        }

        public async Task<string> GetPropertyAsync(CancellationToken cancellationToken, string path)
        {
            return await Connection.GetPropertyAsync(cancellationToken, path);
        }

        public async Task<byte[]> GetFileAsync(CancellationToken cancellationToken, string fileName)
        {
            return await Connection.GetFileAsync(cancellationToken, fileName);
        }



        /// <summary>
        /// The three reads run one after another. If a later one throws, the properties set by
        /// earlier ones keep their new values and the rest keep their old ones.
        /// </summary>
        public async Task UpdateContentAsync(CancellationToken cancellationToken)
        {
            BalanceModel = await GetModelNameAsync(cancellationToken);
            SerialNumber = await GetSerialNumberAsync(cancellationToken);
            InstrumentInfo = await Connection.GetInstrumentInfoAsync(cancellationToken);
        }



    }
}
