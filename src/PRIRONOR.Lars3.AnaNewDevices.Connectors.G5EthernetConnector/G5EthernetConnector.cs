/*
 * Opens a service-interface link to a G5 instrument, waits for it to report connected, reads the
 * instrument's identity and wraps the device in a ServiceInterfaceConnection for the core. The one
 * device object is kept per connector, so later calls reuse an open link. When the device never
 * connects, or any step throws, the device is disconnected if it is enabled. Cancellation is
 * rethrown unchanged; other errors are logged and rethrown as a plain Exception.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.ConnectorBaseClasses;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;
using ServiceInterface;
using ServiceInterface.Proto;
using ServiceDiscovery;


namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector
{
    public class G5EthernetConnector : IConnector
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ICore _core;

        public string Name => "Connect to a G5 instrument";

        public string Description => "Connect to a G5 instrument";

        public bool RequiresConfiguration => false;

        public bool RequiresCommunicationForEnumeration => false;

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Reused across every FindDeviceAsync call on this connector, so a link opened by one call
        /// is picked up by the next without reconnecting.
        /// </summary>
        private readonly global::ServiceInterface.IDevice _device = new Device();
        /// <summary>
        /// Passed unchanged to each Connect call; long calls get five times the short-call read
        /// limit (20000 against 4000).
        /// </summary>
        private readonly ProtocolConfiguration _protocolConfiguration = new ProtocolConfiguration
        {
            ReadTimeOut_LongCall = 20000,
            ReadTimeOut_ShortCall = 4000
        };

        public G5EthernetConnector(ICore core)
        {
            _core = core;
        }

        public async Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, System.Collections.Generic.IEnumerable<IDeviceInfo> deviceInfos)
        {
            IConnection result = null;

            try
            {
                if (!_device.IsConnected)
                {
                    // Connect runs on a thread-pool task so the caller's thread is not held while
                    // it runs.
                    await Task.Run(() =>
                    {
                        _device.Connect("prpc:0.0.0.0:50051", _protocolConfiguration);
                    });
                }


                Logger.Debug("Server open");
                // The post-increment lets the loop run for counter values 0 to 4, so there are at
                // most five one-second waits (about five seconds) before giving up; a cancelled
                // token ends the wait with OperationCanceledException, which reaches the catch
                // below.
                var isConnectedCheckCounter = 0;
                await Task.Run(async () =>
                {
                    while (!_device.IsConnected && isConnectedCheckCounter++ < 5)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(1000), cancellationToken);

                        Logger.Debug($"IsConnected = {_device.IsConnected}");
                        Logger.Debug($"isConnectedCheckCounter = {isConnectedCheckCounter}");

                    }
                }, cancellationToken);

                if (_device.IsConnected)
                {
                    var deviceIdentification = new DeviceIdentification
                    {
                        RequiresActivateServiceModeForReconnect = true,
                    };

                    // If no instrument info comes back, no connection is built and null is
                    // returned, though the device stays connected.
                    var deviceInfo = _device.GetInstrumentInfo();
                    if (deviceInfo != null)
                    {
                        deviceIdentification.ModelName = deviceInfo.Type;
                        // Uses the first module's serial number, which is null when the module
                        // list is empty.
                        deviceIdentification.SerialNumber = deviceInfo.ModuleInfos.FirstOrDefault()?.SerialNumber;

                        result = new ServiceInterfaceConnection(deviceIdentification,  _device, _core, null);
                    }
                }
                else
                {
                    // On timeout the result stays null and the half-open device is closed only if
                    // it is enabled.
                    if(_device.IsEnabled )
                    {
                        _device.Disconnect();
                        Logger.Debug("Server closed");
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Error(e);
                // The cleanup disconnect has its own try, so a failure there is only logged and
                // the first exception still decides what is thrown.
                try
                {
                    if (_device.IsEnabled)
                    {
                        _device.Disconnect();
                    }
                }
                catch (Exception e1)
                {
                    Logger.Error(e1);
                }
                if (e is OperationCanceledException)
                {
                    throw;
                }
                // Apart from cancellation, only the message survives; the original exception
                // type and stack trace are logged above but not rethrown.
                throw new Exception(e.Message);
            }

            return result ?? await Task.FromResult<IConnection>(null);
        }
    }
}
