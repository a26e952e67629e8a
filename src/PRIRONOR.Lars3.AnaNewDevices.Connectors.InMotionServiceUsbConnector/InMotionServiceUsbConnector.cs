/*
 * Finds an InMotion instrument by turning each connector entry that carries a VID into matching
 * USB serial ports and trying to open the InMotion service on each port in turn. The first port
 * that connects yields an InMotionServiceUsbConnection built from the instrument's platform, type
 * and serial number. That connection shares this connector's single service object. Failed
 * attempts are logged and the search continues, and null is returned when nothing connects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector
{
    public class InMotionServiceUsbConnector : IConnector
    {
        /// <summary>
        /// One service instance is reused for every connect attempt and passed into the returned
        /// connection, so the connector and that connection work on the same session.
        /// </summary>
        private readonly CInMotionService _InMotionService = new CInMotionService();
        private static readonly ILogger Logger = new Logger();

        public string Name
        {
            get { return "Connect to an InMotion instrument"; }
        }

        public string Description
        {
            get { return "Connect to an InMotion instrument"; }
        }

        public bool RequiresConfiguration
        {
            get { return false; }
        }

        public bool RequiresCommunicationForEnumeration
        {
            get { return false; }
        }

        public IConfiguration Configuration { get; }

        public async Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, IEnumerable<IDeviceInfo> deviceInfos)
        {
            var inMotionDevices = deviceInfos as IList<IDeviceInfo> ?? deviceInfos.ToList();

            foreach (var device in inMotionDevices)
            {
                foreach (var connectorInfo in device.ConnectorInfos)
                {
                    //Connect only using InMotionServiceUsbConnector connector
                    try
                    {
                        // GetParameter throws for entries without a VID, and those entries are
                        // skipped, so only USB-described connector entries are tried.
                        connectorInfo.GetParameter("VID");
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    var vidStr = connectorInfo.GetParameter("VID");
                    var pidStr = connectorInfo.GetParameter("PID");

                    uint? mi = null;
                    if (connectorInfo.HasParameter("MI"))
                        mi = uint.Parse(connectorInfo.GetParameter("MI"));

                    List<Usb.DeviceProperties> deviceProperties = new List<Usb.DeviceProperties>();
                    // VID and PID are parsed as hex, e.g. "04D8" becomes 1240, while MI is decimal
                    // or null; matching devices are collected into deviceProperties.
                    Usb.Usb.GetUsbDevice(uint.Parse(vidStr, NumberStyles.AllowHexSpecifier), uint.Parse(pidStr, NumberStyles.AllowHexSpecifier), ref deviceProperties, true, mi);

                    IConnection connection = null;

                    foreach (Usb.DeviceProperties deviceProperty in deviceProperties)
                    {
                        try
                        {
                            await Task.Run(() =>
                            {
                                var deviceIdentification = new DeviceIdentification();
                                // If the first connect fails it is called once more; if it
                                // succeeds the session is closed and opened again, so both
                                // branches end with a fresh connect on this port.
                                if (!_InMotionService.connect(deviceProperty.ComPort))
                                {
                                    _InMotionService.connect(deviceProperty.ComPort);
                                }
                                else
                                {
                                    _InMotionService.disconnect();
                                    _InMotionService.connect(deviceProperty.ComPort);
                                }

                                var instrumentInfo = _InMotionService.getInstrumentInfo();
                                // On an IM7 rack the name is the platform plus " KF Six", except
                                // for the 7866 and 7863 device types, whose ModelName stays unset;
                                // other racks use the platform plus the device type's description.
                                if (_InMotionService.getRackType() == EModernTimes_RackType.IM7_Rack)
                                {
                                    if (instrumentInfo.deviceType != EModernTimes_DeviceType.IM7_7866_DCP_MetaboQC_Mass_Flow_Transmitter &&
                                        instrumentInfo.deviceType != EModernTimes_DeviceType.IM7_7863_DCP_Mass_Flow_Controller)
                                        deviceIdentification.ModelName = instrumentInfo.devicePlatform.ToString() +
                                        " KF Six";
                                }
                                else
                                {
                                    deviceIdentification.ModelName = instrumentInfo.devicePlatform.ToString() + " " +
                                                                     instrumentInfo.deviceType.GetDescription();
                                }
                                deviceIdentification.SerialNumber = instrumentInfo.serialNumber;
                                connection = new InMotionServiceUsbConnection(deviceIdentification, _InMotionService);
                            }, cancellationToken);

                            // Stops at the first port whose attempt did not throw; a throwing
                            // attempt is logged and the next port is tried.
                            break;

                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }

                    // A connection from this entry ends the whole search; otherwise the next
                    // connector entry or device is examined.
                    if (connection != null)
                        return connection;
                }

            }

            // Reached when no entry produced a connection, so callers get null rather than an
            // exception.
            return await Task.FromResult((IConnection)null);
        }
    }
}
