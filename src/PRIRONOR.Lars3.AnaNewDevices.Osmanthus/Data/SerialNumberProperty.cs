/*
 * Validates a serial number before the string-property base accepts it. Checks run in order, each
 * throwing an ArgumentException: first a null or empty value, then a length other than ten, then
 * any character outside letters, digits, underscore and hyphen, with case ignored.
 */
using System;
using System.Text.RegularExpressions;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
    public class SerialNumberProperty : StringBaseProperty
    {

        public SerialNumberProperty(string propertyName, string defaultValue,
                                                    string currentValue)
            : base(propertyName, defaultValue, currentValue)
        {
        }

        protected override void CheckValue(string value)
        {
            // Checked first so that a null value gets the empty-field message instead of failing
            // on Length.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(OsmanthusText.ArgumentExceptionEmptyFieldNotAllowed);
            }
            if (value.Length > 10 || value.Length < 10)
            {
                throw new ArgumentException(OsmanthusText.MustBeTenCharacters);
            }
            if (!new Regex("^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase).IsMatch(value))
            {
                throw new ArgumentException(OsmanthusText.OnlyLettersAndNumbersPlus);
            }
        }
    }
}
