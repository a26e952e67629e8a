using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lance.Platform.Services;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Ana.Connector
{
    /// <summary>
    /// Finds an instrument with a service platform on USB: the device infos naming this connector
    /// give the vendor and product id (parameters VID and PID, hex); the first such device whose
    /// service platform answers gives the connection.
    /// </summary>
    public class AnaUsbConnector : IConnector
    {
        private static readonly ILogger Logger = new Logger();

        public string Name => "Connect to an instrument in service mode over USB";

        public string Description => "Connect to an instrument in service mode over USB";

        public bool RequiresConfiguration => false;

        public bool RequiresCommunicationForEnumeration => false;

        public IConfiguration Configuration { get; }

        public async Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, IEnumerable<IDeviceInfo> deviceInfos)
        {
            foreach (var deviceInfo in deviceInfos.ToList())
            {
                foreach (var connectorInfo in deviceInfo.ConnectorInfos.Where(c => c.Type == GetType().FullName))
                {
                    if (!connectorInfo.HasParameter("VID") || !connectorInfo.HasParameter("PID"))
                    {
                        continue;
                    }
                    var devices = new List<Usb.DeviceProperties>();
                    Usb.Usb.GetUsbDevice(uint.Parse(connectorInfo.GetParameter("VID"), NumberStyles.AllowHexSpecifier),
                        uint.Parse(connectorInfo.GetParameter("PID"), NumberStyles.AllowHexSpecifier), ref devices, true);

                    foreach (var device in devices)
                    {
                        try
                        {
                            var connection = await Task.Run(() =>
                            {
                                var platformService = PlatformServices.Open(device.ComPort);
                                var info = platformService.GetInstrumentInfo();
                                var identification = new DeviceIdentification { ModelName = info.ModelName, SerialNumber = info.SerialNumber };
                                return new AnaUsbConnection(identification, platformService);
                            }, cancellationToken);
                            return connection;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                }
            }
            return null;
        }
    }
}
