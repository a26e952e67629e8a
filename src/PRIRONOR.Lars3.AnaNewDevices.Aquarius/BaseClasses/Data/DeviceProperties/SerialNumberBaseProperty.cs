using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties
{
    /// <summary>
    /// Base of the serial number properties: a serial number holds no characters the device
    /// cannot store, and its length is checked by <see cref="CheckCharacterLength"/>.
    /// </summary>
    public abstract class SerialNumberBaseProperty : DeviceBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialNumberBaseProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        /// <param name="currentValue">The value currently stored on the device.</param>
        protected SerialNumberBaseProperty(string propertyNameKey, string defaultValue, string currentValue)
            : base(propertyNameKey, defaultValue, currentValue, typeof(string))
        {
        }

        /// <inheritdoc/>
        protected override void CheckValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentException(AquariusText.NotAllowedCharacters);
            }
            CheckCharacterLength(value);
            if (value.IndexOfAny(AquariusConstants.InvalidCharacters) != -1)
            {
                throw new ArgumentException(AquariusText.NotAllowedCharacters);
            }
        }

        /// <summary>
        /// Checks the length of a serial number; throws <see cref="ArgumentException"/> when it is
        /// not allowed.
        /// </summary>
        /// <param name="value">The serial number.</param>
        protected abstract void CheckCharacterLength(string value);
    }
}
