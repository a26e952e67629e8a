/*
 * Maps a PressureLeakageTestsState to "Visible" for every state except ResetMechanicsState, so the
 * element is hidden only while the mechanics reset. That state or a null value gives "Collapsed".
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    public class IsGridVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                PressureLeakageTestsState mode = (PressureLeakageTestsState)value;
                if (mode != PressureLeakageTestsState.ResetMechanicsState)
                {
                    return "Visible";
                }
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
