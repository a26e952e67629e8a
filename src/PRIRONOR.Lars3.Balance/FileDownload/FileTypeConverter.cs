/*
 * WPF value converter that turns FileType values into localized display text, using each value's
 * name as the resource key. A null value becomes an empty string, an array becomes a list of
 * strings, and anything else becomes a single string. ConvertBack scans every value of the target
 * enum and returns the first whose resource text equals the given string; if none matches, it
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Balance.FileDownload
{
    public class FileTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            if (value.GetType().IsArray)
            {
                var collection = value as System.Collections.IEnumerable;

                if (collection != null)
                {
                    var items = new List<string>();

                    foreach (var item in collection)
                    {
                        // ResourceManager.GetString returns null for a missing key, so an enum
                        // value without a resource yields a null entry.
                        items.Add(Properties.Text.ResourceManager.GetString(item.ToString()));
                    }

                    return items;
                }
            }
            else
            {
                return Properties.Text.ResourceManager.GetString(value.ToString());
            }

            throw new ArgumentException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = (string)value;
            foreach (var fileType in Enum.GetValues(targetType))
            {
                if (stringValue == Properties.Text.ResourceManager.GetString(fileType.ToString()))
                {
                    return fileType;
                }
            }

            throw new ArgumentNullException("value");
        }
    }
}
