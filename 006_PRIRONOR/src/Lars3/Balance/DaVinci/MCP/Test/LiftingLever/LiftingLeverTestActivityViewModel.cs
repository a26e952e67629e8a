using System;
using System.Windows.Data;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever {
    /// <summary>
    /// Visible only when the state in values[0] equals the state given as the parameter; values[1]
    /// must be non-null but is otherwise unused, and an invalid cast collapses the element.
    /// </summary>
    public class MyConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (values[0] != null && values[1] != null && parameter != null) {
                try {
                    var statValue = (LiftingLeverState)values[0];
                    var compValue = (LiftingLeverState)parameter;

                    if (statValue == compValue)
                        return Visibility.Visible;

                    return Visibility.Collapsed;

                }
                catch (Exception) {

                    return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;


        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns the strings "true" or "false"; the grid is disabled while the device is running or
    /// the state is null.
    /// </summary>
    public class IsGridEnabledConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value != null) {
                if ((LiftingLeverState)value != LiftingLeverState.Running)
                    return "true";

                return "false";
            }

            return "false";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
