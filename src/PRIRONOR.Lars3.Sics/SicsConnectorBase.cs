using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Finds a SICS balance on the interfaces a connector offers: the first interface whose
    /// balance answers the model (I11) and serial number (I4) queries gives the connection.
    /// </summary>
    public abstract class SicsConnectorBase : IConnector
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ISerialInterfaceTapService _tapService;

        /// <summary>
        /// The traffic of every interface tried is shown through the tap service when one is given.
        /// </summary>
        protected SicsConnectorBase(ISerialInterfaceTapService tapService)
        {
            _tapService = tapService;
        }

        /// <summary>
        /// Time each identification query may take while searching.
        /// </summary>
        public int IdentificationTimeoutMs { get; set; } = 2000;

        public virtual string Name => GetType().Name;

        public abstract string Description { get; }

        public abstract bool RequiresConfiguration { get; }

        public bool RequiresCommunicationForEnumeration => true;

        public virtual IConfiguration Configuration => null;

        /// <summary>
        /// Set on the identification of balances found through this connector.
        /// </summary>
        protected virtual bool RequiresActivateServiceModeForReconnect => false;

        /// <summary>
        /// The interfaces to try, in order; none is open yet.
        /// </summary>
        protected abstract IEnumerable<ISerialInterface> CreateInterfaces();

        public async Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, IEnumerable<IDeviceInfo> deviceInfos)
        {
            foreach (var serialInterface in CreateInterfaces())
            {
                cancellationToken.ThrowIfCancellationRequested();

                var processor = new SicsProcessor(_tapService != null ? _tapService.CreateTappedProxy(serialInterface) : serialInterface);
                try
                {
                    await processor.Connect(cancellationToken);
                    var deviceIdentification = new DeviceIdentification
                    {
                        ModelName = await new SingleStringReadCommand(processor, "I11") { TimeoutMs = IdentificationTimeoutMs }.ExecuteAsync(cancellationToken),
                        SerialNumber = await new SingleStringReadCommand(processor, "I4") { TimeoutMs = IdentificationTimeoutMs }.ExecuteAsync(cancellationToken),
                        RequiresActivateServiceModeForReconnect = RequiresActivateServiceModeForReconnect
                    };
                    Logger.Info(Name + " found '" + deviceIdentification.ModelName + "' (" + deviceIdentification.SerialNumber + ") on " + serialInterface.Name);
                    return new SicsConnection(deviceIdentification, processor);
                }
                catch (OperationCanceledException)
                {
                    await CloseAsync(processor);
                    throw;
                }
                catch (Exception e)
                {
                    Logger.Info("No SICS balance on " + serialInterface.Name + ": " + e.Message);
                    await CloseAsync(processor);
                }
            }

            return null;
        }

        private static async Task CloseAsync(SicsProcessor processor)
        {
            try
            {
                await processor.Disconnect();
            }
            catch (Exception e)
            {
                Logger.Debug("Closing the interface failed", e);
            }

            processor.Dispose();
        }
    }
}
