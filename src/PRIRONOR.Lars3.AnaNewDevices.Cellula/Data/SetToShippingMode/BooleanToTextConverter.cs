namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.SetToShippingMode
{
	using System;
    using System.Globalization;
    using System.Windows.Data;
    using PRIRONOR.Lars3.Balance.Properties;

    /// <summary>
    /// Converts a shipping mode to its on/off text.
    /// </summary>
    public class BooleanToTextConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value (e.g. before the binding has a source) shows an empty string, not Off.
            if (value != null)
            {
                // Any non-null value other than Activate, including Deactivate, shows Off; a value
                // of another type throws an invalid cast.
                if ((SetToShippingModeActivity.ActivateDeactivateModes) value == SetToShippingModeActivity.ActivateDeactivateModes.Activate)
                {
                    return Text.On;
                }
                else
                {
                    return Text.Off;
                }
            }
            return "";
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; the picker must bind the mode value itself, not this text.
            throw new NotImplementedException();
        }
        #endregion
    }
}
