/*
 * Formats a bound value as text for one-way display. Null, 0 and 19 show as blank, and anything
 * else shows as its ToString result.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection
{
    public class ZeroValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String Val="";
            if (value != null)
            {   
                Val = value.ToString();
                // The check compares text, so any value whose string is exactly 0 or 19 is
                // blanked, whatever its type.
                if (Val == "0" || Val == "19")
                {
                    Val = "";
                }
            }
            return Val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
