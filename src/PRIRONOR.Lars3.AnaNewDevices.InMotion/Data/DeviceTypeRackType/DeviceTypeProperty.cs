using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.DeviceTypeRackType
{
    /// <summary>
    /// String property for the device type. It only passes its values on to the base class.
    /// </summary>
    public class DeviceTypeProperty : StringBaseProperty
    {
        public DeviceTypeProperty(string propertyName, string defaultValue, string currentValue)
            : base(propertyName, defaultValue, currentValue)
        {
        }
    }
}
