using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties
{
    /// <summary>
    /// Serial number of the titrator or of a module: 1 to 20 characters.
    /// </summary>
    public class SerialNumberProperty : SerialNumberBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialNumberProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        /// <param name="currentValue">The value currently stored on the device.</param>
        public SerialNumberProperty(string propertyNameKey, string defaultValue, string currentValue)
            : base(propertyNameKey, defaultValue, currentValue)
        {
        }

        /// <summary>
        /// Initializes a new instance with empty default and current values.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        public SerialNumberProperty(string propertyNameKey) : this(propertyNameKey, string.Empty, string.Empty)
        {
        }

        /// <inheritdoc/>
        protected override void CheckCharacterLength(string value)
        {
            if (value.Length < 1 || value.Length > 20)
            {
                throw new ArgumentException(string.Format(AquariusText.MustBeXCharacters, 1, 20));
            }
        }
    }
}
