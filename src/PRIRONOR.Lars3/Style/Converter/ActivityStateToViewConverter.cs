using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Style.Converter
{
  /// <summary>
  /// Turns an activity's state into what its view shows for it: the name of the state (the program
  /// has no view of its own per state). Defined as the application resource "ActivityStateToViewConverter".
  /// </summary>
  public class ActivityStateToViewConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value?.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
