/*
 * Converts a PressureLeakageTestsState binding value to the string "true" only when a standard or
 * extended test has finished, and to "false" for every other state or a null value. ConvertBack is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    public class IsGridEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The cast assumes the bound value is a boxed PressureLeakageTestsState.
                PressureLeakageTestsState mode = (PressureLeakageTestsState)value;
                if (mode == PressureLeakageTestsState.StandardTestDoneState ||
                       mode == PressureLeakageTestsState.ExtendedTestDoneState)
                {
                    return "true";
                }
                return "false";
            }
            return "false";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
