/*
 * Value converters for WPF bindings in the valve test views, turning a state value into a
 * visibility or enabled setting. AlwaysCollapsedConverter yields Visibility.Collapsed whatever its
 * two bound values are. IsGridEnabledConverter enables for ready or failed pump test states.
 * IsGridVisibleConverter hides the grid only during a mechanics reset. All of them work one way
 * only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManValveTest
{
    public class AlwaysCollapsedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Reads the first two bound values, so the binding must supply at least two; both
            // branches return Collapsed, so the result does not depend on them.
            if (!ReferenceEquals(values[0], null) && !ReferenceEquals(values[1], null))
            {
                return Visibility.Collapsed;
                
            }
            return Visibility.Collapsed;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsGridEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!Equals(value, null))
            {
                // Unboxes to PumpsTestState, so any non-null value of another type throws; the
                // result is the string "true" or "false", not a bool.
                if ((PumpsTestState) value == PumpsTestState.ReadyState || (PumpsTestState) value == PumpsTestState.PumpTestFailedState)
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

    public class IsGridVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!Equals(value, null))
            {
                // For example, ResetMechanicsState gives "Collapsed" and any other valve state
                // gives "Visible"; a null value also gives "Collapsed".
                if ((PxManValveState)value != PxManValveState.ResetMechanicsState)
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
