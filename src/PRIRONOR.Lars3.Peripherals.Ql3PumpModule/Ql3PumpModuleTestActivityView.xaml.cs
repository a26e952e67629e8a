/*
 * Hosts the pump test view and three one-way converters that map Ql3PumpModuleTestState onto
 * visibility and enabled values for bindings. Each converter returns strings, which the binding
 * has to convert to the target property's type. Each converter also has a fixed answer for null,
 * and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    /// <summary>
    /// Interaction logic for Ql3PumpModuleTestActivityView.xaml
    /// </summary>
    public partial class Ql3PumpModuleTestActivityView : ActivityView
    {
        public Ql3PumpModuleTestActivityView()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// Converter for printing more information
    /// </summary>

    public class TestStatusVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The result area is shown after pass, fail, error, leakage or finish. Every other state,
        /// including OverPressure, Cancelled and null, collapses it.
        /// </summary>
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is not null)
            {
                var ql3PumpModuleTestState = (Ql3PumpModuleTestState)value;
                switch (ql3PumpModuleTestState)
                {
                    case Ql3PumpModuleTestState.TestPassedState:
                    case Ql3PumpModuleTestState.TestFailedState:
                    case Ql3PumpModuleTestState.ErrorState:
                    case Ql3PumpModuleTestState.FinishState:
                    case Ql3PumpModuleTestState.LeakageErrorState:
                        return "Visible";
                    default:
                        return "Collapsed";
                }
            }
            return "Collapsed";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so the bindings that use these converters must
            // stay one-way.
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// defines if a element is visible or not
    /// </summary>
    public class FirstStepToVisibleConverter : IValueConverter
    {
        /// <summary>
        /// The element is hidden only while the activity is still in preparation, that is before
        /// Proceed is called. Null and every other state show it.
        /// </summary>
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is not null)
            {
                var state = (Ql3PumpModuleTestState)value;
                switch (state)
                {
                    case Ql3PumpModuleTestState.InPreparationState:
                        return "Collapsed";
                    default:
                        return "Visible";
                }
            }
            return "Visible";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Defines if the button to set results is enabled or not
    /// </summary>
    public class SetResultIsEnabledConverter : IValueConverter
    {
        /// <summary>
        /// Setting a result is disabled during preparation, while the test runs, and after a pass
        /// or fail. Every other state, and null, enable it.
        /// </summary>
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is not null)
            {
                var ql3PumpModuleTestState = (Ql3PumpModuleTestState)value;
                switch (ql3PumpModuleTestState)
                {
                    case Ql3PumpModuleTestState.InPreparationState:
                    case Ql3PumpModuleTestState.TestPassedState:
                    case Ql3PumpModuleTestState.TestFailedState:
                    case Ql3PumpModuleTestState.TestInRunningState:
                        return "false";
                    default:
                        return "true";
                }
            }
            return "true";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
