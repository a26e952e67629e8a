/*
 * Looks for a serial port belonging to the instrument and returns a connection to it, or null.
 * FindDeviceAsync lists Plug and Play entities through WMI and keeps non-Bluetooth ones of two
 * device classes whose caption contains a fixed virtual-port text. It reads each kept entity's
 * port name from the registry. It then connects the connector's single CInMotionService to a port
 * on a worker task and builds a model name and serial number from the instrument. It hands that
 * same service instance to the connection it returns.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;
using Microsoft.Win32;

namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceRs232Connector
{
    public class InMotionServiceRs232Connector : IConnector
    {
        private static readonly ILogger Logger = new Logger();
        private readonly CInMotionService _inMotionService = new CInMotionService();
        public string Name => "ConnectOverRs232";
        public string Description => "ConnectOverRs232Description";
        public bool RequiresConfiguration => false;
        public bool RequiresCommunicationForEnumeration => false;
        public IConfiguration Configuration => null;

        public async Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, IEnumerable<IDeviceInfo> deviceInfos)
        {
            IConnection connection = null;
            var allAvailablePorts = new List<string>();

            using (var classList = new ManagementClass("Win32_PnPEntity"))
            {

                foreach (var mo in classList.GetInstances())
                {
                    var classGuid = mo.GetPropertyValue("ClassGuid");
                    // Entities whose DeviceID contains BTH, or that have no ClassGuid, are
                    // skipped; GUIDs are compared upper-cased.
                    if (!mo.GetPropertyValue("DeviceID").ToString().Contains("BTH") && classGuid != null)
                    {

                        if (classGuid.ToString().ToUpper() == "{28A57F37-88BD-4753-BAA0-B013AA31C51B}" ||   classGuid.ToString().ToUpper() == "{4D36E978-E325-11CE-BFC1-08002BE10318}")
                        {

                            var name = mo.GetPropertyValue("Caption").ToString();

                            var deviceId = mo.GetPropertyValue("PnpDeviceID").ToString();

                            // If the key exists but has no PortName value, the empty-string
                            // default becomes the port name.
                            var portName = Registry.GetValue("HKEY_LOCAL_MACHINE\\System\\CurrentControlSet\\Enum\\" + deviceId + "\\Device Parameters", "PortName", "").ToString();
                            if (name.Contains("ELTIMA Virtual Serial Port") )
                            {
                                allAvailablePorts.Add(portName);
                            }
                        }
                    }
                }
            }

            // At most one port is tried. The loop breaks after a normal run, and any exception is
            // logged and replaced by a plain Exception, which leaves the method.
            foreach (var portName in allAvailablePorts)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        var deviceIdentification = new DeviceIdentification();
                        _inMotionService.connect(portName);

                        var testInstrument=   _inMotionService .getInstrumentInfo();
                        // Knife-six racks get a fixed " KF Six" suffix. Other rack types append
                        // the deviceType description, so platform "A" with description "B" gives
                        // "A B".
                        if (_inMotionService.getRackType() == EModernTimes_RackType.emt_RackType_KnifeSix)
                        {
                            deviceIdentification.ModelName = testInstrument.devicePlatform + " KF Six";
                        }
                        else
                        {
                            deviceIdentification.ModelName =  testInstrument.devicePlatform + " " + testInstrument.deviceType.GetDescription();
                        }

                        deviceIdentification.SerialNumber = testInstrument.serialNumber;

                       // When both platform and type read Untypified, no connection is built and
                       // the method falls through to the null result.
                       if (deviceIdentification.ModelName != ("Untypified" + " "+"Untypified"))
                        {

                            connection = new InMotionServiceUsbConnection(deviceIdentification, _inMotionService);
                        }
                    }, cancellationToken);
                    break;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    throw new Exception("Problem");
                }
            }
            if (connection != null)
                return connection;
            return await Task.FromResult<IConnection>(null);
        }

    }
}
