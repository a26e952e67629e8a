using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Style.Converter
{
  /// <summary>
  /// Between a number kept as text (decimal point or the separator of the current culture) and the number a
  /// numeric box shows; an empty or unreadable text is no number. Defined as the application resource
  /// "NumberConverter".
  /// </summary>
  public class NumberConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      decimal number;
      var text = (value as string)?.Trim().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
      return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? number : (decimal?)null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return (value as decimal?)?.ToString(CultureInfo.InvariantCulture);
    }
  }
}
