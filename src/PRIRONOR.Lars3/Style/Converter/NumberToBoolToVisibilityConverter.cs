using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Style.Converter
{
  /// <summary>
  /// Shows an element for a number other than zero and collapses it for zero (or no number). Defined
  /// as the application resource "NumberToBoolToVisibilityConverter".
  /// </summary>
  public class NumberToBoolToVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value != null && System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0m ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
