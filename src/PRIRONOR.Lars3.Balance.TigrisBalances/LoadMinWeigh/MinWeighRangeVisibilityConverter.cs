/*
 * Turns a range count and a numeric range parameter into a visibility name. Value 2 with parameter
 * "3" gives "Hidden", and with parameter "2" gives "Visible"; a null value or parameter gives
 * "Hidden".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// Min Weigh range visibility converter.
    /// </summary>
    public class MinWeighRangeVisibilityConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && parameter != null)
            {
                // The value must be a boxed int and the parameter a numeric string, or the cast or
                // int.Parse throws.
                var scaleIntervals = (int)value;
                var id = int.Parse((string)parameter);

                if (scaleIntervals >= id)
                {
                    return System.Windows.Visibility.Visible.ToString();
                }
            }

            return System.Windows.Visibility.Hidden.ToString();
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
