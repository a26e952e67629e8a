/*
 * Mutable holder for a device's model name, serial number and the
 * RequiresActivateServiceModeForReconnect flag.
 */
using PRIRONOR.Lars3.Configuration;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Connector
{
    public class DeviceIdentification
    {
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public bool RequiresActivateServiceModeForReconnect { get; set; }
    }
}
