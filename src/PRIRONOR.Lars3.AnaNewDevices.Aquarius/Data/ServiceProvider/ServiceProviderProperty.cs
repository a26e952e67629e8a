using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceProvider
{
    /// <summary>
    /// Service provider property
    /// </summary>
    public class ServiceProviderProperty : DeviceBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceProviderProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey"> The key of the property name.</param>
        /// <param name="defaultValue">The default value.</param>
        public ServiceProviderProperty(
            string propertyNameKey,
            string defaultValue)
            : base(
                propertyNameKey,
                defaultValue,
                string.Empty,
                typeof(string),
                false)
        {
        }

        /// <inheritdoc/>
        protected override void CheckValue(string value)
        {
            // Text longer than 40 characters is rejected, so 40 is allowed and 41 fails. A null
            // value would throw here before the length check.
            if (value.Length > 40)
            {
                throw new ArgumentException(
                    string.Format(AquariusText.ArgumentExceptionMaxCharacters, 40));
            }
        }
    }
}
