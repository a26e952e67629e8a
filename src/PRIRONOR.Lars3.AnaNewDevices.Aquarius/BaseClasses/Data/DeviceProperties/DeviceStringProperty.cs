using System;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties
{
    /// <summary>
    /// A plain text device property that accepts any value.
    /// </summary>
    public class DeviceStringProperty : DeviceBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStringProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        public DeviceStringProperty(string propertyNameKey, string defaultValue)
            : base(propertyNameKey, defaultValue, string.Empty, typeof(string))
        {
        }
    }
}
