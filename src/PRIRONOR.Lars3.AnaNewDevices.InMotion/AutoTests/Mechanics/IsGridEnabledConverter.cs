/*
 * Maps AutoMechanicsTestState to the strings "true" or "false" for an enabled binding. It returns
 * "true" in ReadyState, every test-failed state, RackTestDoneState and RemoveRackState, so
 * controls stay usable between tests. Running and reset states, and a null value, give "false". A
 * non-null value of another type makes the cast throw, and ConvertBack throws, so the binding must
 * be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    public class IsGridEnabledConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var yourValue = (AutoMechanicsTestState)value;
                if (yourValue == AutoMechanicsTestState.ReadyState ||
                    yourValue == AutoMechanicsTestState.RackTestFailedState ||
                    yourValue == AutoMechanicsTestState.TowerATestFailedState ||
                    yourValue == AutoMechanicsTestState.TowerBTestFailedState ||
                    yourValue == AutoMechanicsTestState.ArmATestFailedState ||
                    yourValue == AutoMechanicsTestState.ArmBTestFailedState ||
                    yourValue == AutoMechanicsTestState.RackTestDoneState||
                    yourValue == AutoMechanicsTestState.RemoveRackState)
                    return "true";
                else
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
