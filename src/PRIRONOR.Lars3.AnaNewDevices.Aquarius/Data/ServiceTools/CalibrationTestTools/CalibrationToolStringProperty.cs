using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// A text value of a calibration tool of at most a given number of characters, without the
    /// characters the device cannot store.
    /// </summary>
    public class CalibrationToolStringProperty : CalibrationToolBaseStringProperty
    {
        private readonly int _maxLength;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationToolStringProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        /// <param name="xmlAttributeName">The name of the record field.</param>
        /// <param name="isReadOnly">True if the value may not be edited.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        /// <param name="maxLength">The highest number of characters allowed.</param>
        public CalibrationToolStringProperty(string propertyNameKey, string xmlAttributeName, bool isReadOnly, string defaultValue, int maxLength)
            : base(propertyNameKey, xmlAttributeName, isReadOnly, defaultValue)
        {
            _maxLength = maxLength;
        }

        /// <inheritdoc/>
        protected override void CheckValue(string value)
        {
            var text = value ?? string.Empty;
            if (text.Length > _maxLength)
            {
                throw new ArgumentException(string.Format(AquariusText.ArgumentExceptionMaxCharacters, _maxLength));
            }
            if (text.IndexOfAny(AquariusConstants.InvalidCharacters) != -1)
            {
                throw new ArgumentException(AquariusText.NotAllowedCharacters);
            }
        }
    }
}
