using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
  #region Decimal converter

  /// <summary>
  /// Implements a Converter for automatic translation of XAML Strings, which contain a English decimal value with <see cref="CultureInfo"/> InvariantCulture,
  /// to a local specific decimal value with <see cref="CultureInfo"/> CurrentCulture.
  /// </summary>
  /// <remarks>
  /// Standard Converter with parameter attribute giving the amount of allowed decimal places.
  /// </remarks>
  public class DecimalConverter : IValueConverter
  {
    /// <summary>
    /// Implements the WPF DataBind to Text Box.
    /// </summary>
    /// <param name="value">English decimal string.</param>
    /// <param name="targetType">.</param>
    /// <param name="parameter">.</param>
    /// <param name="culture">.</param>
    /// <returns> A local specific decimal string.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Every '.', ',' and '\'' is replaced by the culture separator, so any thousands grouping in
      // the text is also turned into decimal separators. A non-string value throws
      // InvalidCastException.
      return value != null ? ((string)value).Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace("'", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) : Binding.DoNothing;
    }

    /// <summary>
    ///     Implements the WPF DataBind from Text Box.
    /// </summary>
    /// <param name="value">A local specific decimal string.</param>
    /// <param name="targetType"></param>
    /// <param name="parameter">.</param>
    /// <param name="culture"></param>
    /// <returns> An English decimal string.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (parameter != null && value != null)
      {
        string stringValue = (string) value;
        // Only digits and the three separator characters pass this check. Any other input falls
        // through to the trim below.
        if (Regex.IsMatch(stringValue, @"^[0-9.,']*$"))
        {
          int decimalPlace;
          if (int.TryParse((string) parameter, NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimalPlace))
          {
            // With no decimals allowed, a single trailing separator is removed. A doubled trailing
            // separator is removed for any number of decimal places.
            if (decimalPlace == 0 && (stringValue.EndsWith(".") || stringValue.EndsWith(",") || stringValue.EndsWith("'"))
              || (stringValue.EndsWith("..") || stringValue.EndsWith(",,") || stringValue.EndsWith("''")))
            {
              stringValue = stringValue.Remove(stringValue.Length - 1);
              return stringValue;
            }
            if (decimalPlace > 0)
            {
              //If the string ends with the number of dp + 1 (fe 0.5555,) the last sign should be deleted before return (there is a bug which would deliver this input)
              string stringValueCopy = string.Copy(stringValue);

              stringValueCopy = stringValueCopy.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
              stringValueCopy = stringValueCopy.Replace("'", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
              stringValueCopy = stringValueCopy.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
              
              // Position of the separator to the end of the string equals the decimal places plus
              // 2 when exactly one digit too many has been typed. For example, with 2 dp, "0.555"
              // gives 5 - 1 = 4, so the last digit is dropped.
              if (stringValueCopy.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) >= 0
                && stringValueCopy.Length - stringValueCopy.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) == decimalPlace + 2)
                return stringValue.Remove(stringValue.Length - 1);
            }
          }
          return stringValue;
        }

        if (string.IsNullOrEmpty(stringValue))
        {
          return stringValue;
        }
        // Every trailing copy of the last character is removed, not only one, so "12aa" becomes
        // "12".
        return stringValue.TrimEnd(stringValue[stringValue.Length - 1]);
      }
      return Binding.DoNothing;
    }


  }

  #endregion
}
