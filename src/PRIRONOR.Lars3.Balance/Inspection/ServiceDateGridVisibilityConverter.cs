/*
 * WPF value converter for the service date grid. A ServiceDateActivityState of ReadyState gives
 * the string "Visible"; any other state, or null, gives "Collapsed".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceDateGridVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value of another type fails this cast with InvalidCastException.
                return ((ServiceDateActivityState)value) == ServiceDateActivityState.ReadyState ?  "Visible" : "Collapsed";
            }

            return "Collapsed";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back always throws.
            throw new NotImplementedException();
        }
    }
}
