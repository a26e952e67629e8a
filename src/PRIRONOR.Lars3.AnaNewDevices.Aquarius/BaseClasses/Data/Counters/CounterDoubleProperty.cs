using System;
using System.Globalization;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters
{
    /// <summary>
    /// A module counter the device stores as decimal number (e.g. an active time in hours); a new
    /// value must be a number of zero or more in the current culture. A reset sets it back to 0.
    /// </summary>
    public class CounterDoubleProperty : DeviceBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CounterDoubleProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the counter name.</param>
        public CounterDoubleProperty(string propertyNameKey)
            : base(propertyNameKey, "0", string.Empty, typeof(double))
        {
        }

        /// <inheritdoc/>
        protected override void CheckValue(string value)
        {
            double number;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number) || number < 0)
            {
                throw new ArgumentException(AquariusText.OnlyPositiveNumbesAllowed);
            }
        }
    }
}
