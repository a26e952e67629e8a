using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// Converter to convert a boolean value into the radio button IsChecked value.
    /// </summary>
    public class MinWeighBooleanToRadioButtonIsCheckedConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null counts as false. The result is returned as text for the binding to convert.
            return value != null && (bool)value ? "True" : "False";
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
