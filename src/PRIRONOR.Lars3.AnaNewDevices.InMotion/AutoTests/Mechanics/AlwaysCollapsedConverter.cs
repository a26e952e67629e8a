/*
 * WPF multi-value converter that returns Visibility.Collapsed whatever its first two values are,
 * null or not. It reads values[0] and values[1], so the binding must supply at least two values.
 * ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    public class AlwaysCollapsedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
             object parameter, CultureInfo culture)
        {
            if ((values[0] != null) && (values[1] != null))
                return Visibility.Collapsed;
            else
                return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
