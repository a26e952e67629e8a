/*
 * Validates an optical unit ID string before the shared string-property base accepts it. A value
 * must be exactly ten characters and may contain only letters, digits, underscores and hyphens,
 * with case ignored; each rule throws an ArgumentException with its own localized message.
 */
using System;
using System.Text.RegularExpressions;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
    public class OpticalUnitIdProperty : StringBaseProperty
    {

        public OpticalUnitIdProperty(string propertyName, string defaultValue,
                                                    string currentValue)
            : base(propertyName, defaultValue, currentValue)
        {
        }

        protected override void CheckValue(string value)
        {
            // Together the two comparisons require a length of exactly 10, so an empty string
            // fails here with the length message.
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
