/*
 * One-way WPF converter that shows an ActivateDeactivateModes value as the localized On or Off
 * text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StoreResultsOnOff
{
    public class BooleanToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives an empty string. Any value other than Activate shows Off, and a
            // non-enum value fails at the unboxing cast.
            if (value != null)
            {
                if ((StoreResultsOnOffActivity.ActivateDeactivateModes) value == StoreResultsOnOffActivity.ActivateDeactivateModes.Activate)
                {
                    return NineFocusText.On;
                }

                return NineFocusText.Off;
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
