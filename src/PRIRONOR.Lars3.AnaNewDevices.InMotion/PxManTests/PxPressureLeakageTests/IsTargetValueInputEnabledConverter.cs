/*
 * Returns "true" only in ReadyState, so input is enabled only then. Every other state gives
 * "false", including the running, done, stopped, failed and reset states, as does a null value.
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    public class IsTargetValueInputEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                PressureLeakageTestsState mode = (PressureLeakageTestsState)value;
                if (mode == PressureLeakageTestsState.ReadyState)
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
