using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace PRIRONOR.Lars3.Style.Converter
{
  /// <summary>
  /// Turns an enum value into the text of its Display attribute: the parameter names the attribute
  /// property ("Name", "ShortName", "Description"; Name when none is given). A value without a Display
  /// attribute gives its own name. Kept free of WPF types so the report code runs headless.
  /// </summary>
  public class EnumToDisplayAttributeConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        return null;
      }

      var field = value.GetType().GetField(value.ToString());
      var display = field?.GetCustomAttribute<DisplayAttribute>();
      if (display == null)
      {
        return value.ToString();
      }

      switch (parameter as string)
      {
        case "ShortName":
          return display.GetShortName();
        case "Description":
          return display.GetDescription();
        default:
          return display.GetName();
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
