using System;
using System.Text.RegularExpressions;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.SetSerialNumber
{
    /// <summary>
    ///     SerialNumberProperty for the SerialNumberActivity
    /// </summary>
    public class SerialNumberProperty : StringBaseProperty
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SerialNumberProperty" /> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="currentValue">The current value.</param>
        public SerialNumberProperty(string propertyName, string defaultValue, string currentValue) : base(propertyName,
            defaultValue, currentValue)
        {
        }

        /// <summary>
        /// These rules match SerialNumberActivity.CheckValue: not empty, exactly 10 characters, and
        /// only letters, digits, underscore or hyphen. A change to one set of rules belongs in
        /// both, or the activity and this property accept different values.
        /// </summary>
        protected override void CheckValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(InMotionText.FieldCannotBeEmpty);
            }

            // Together these two tests reject any length other than 10. For example, a 9-character
            // or an 11-character value fails here.
            if (value.Length > 10 || value.Length < 10)
            {
                throw new ArgumentException(InMotionText.MustBe10Characters);
            }

            Regex expression = new Regex("^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase);
            if (!expression.IsMatch(value))
            {
                throw new ArgumentException(InMotionText.OnlyLettersAndNumbersPlus);
            }
        }
    }
}
