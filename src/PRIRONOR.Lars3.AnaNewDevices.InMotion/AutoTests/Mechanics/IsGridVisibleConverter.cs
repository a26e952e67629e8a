/*
 * Maps AutoMechanicsTestState to the string "Visible" for every state except ResetMechanicsState,
 * which gives "Collapsed", so the grid hides only while ResetMechanicsAsync runs. A null value
 * also gives "Collapsed", and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    public class IsGridVisibleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var yourValue = (AutoMechanicsTestState)value;
                if (yourValue != AutoMechanicsTestState.ResetMechanicsState
                    )
                    return "Visible";
                else
                    return "Collapsed";
            }
            return "Collapsed";

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
