using System;
using System.Globalization;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters
{
    /// <summary>
    /// A module counter the device stores as whole number; a new value must be a whole number of
    /// zero or more. A reset sets it back to 0.
    /// </summary>
    public class CounterIntProperty : DeviceBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CounterIntProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the counter name.</param>
        public CounterIntProperty(string propertyNameKey)
            : base(propertyNameKey, "0", string.Empty, typeof(int))
        {
        }

        /// <inheritdoc/>
        protected override void CheckValue(string value)
        {
            int number;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out number) || number < 0)
            {
                throw new ArgumentException(AquariusText.OnlyPositiveNumbesAllowed);
            }
        }
    }
}
