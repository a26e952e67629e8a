/*
 * Code-behind for the manual stirrer test view, plus converters used by its bindings.
 * IsGridEnabledConverter returns the string "true" only for ReadyState or StirrerTestFailedState.
 * IsGridVisibleConverter returns "Visible" for any state except ResetMechanicsState.
 * AlwaysCollapsedConverter returns Collapsed for every input. All three work one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Stirrers
{
    public partial class StirrersTestManualActivityView : ActivityView
    {
        public StirrersTestManualActivityView()
        {
            InitializeComponent();

            // Bindings without an explicit source resolve against the view itself.
            DataContext = this;
        }
    }

    public class AlwaysCollapsedConverter : IMultiValueConverter
    {
        /// <summary>
        /// Gives Visibility.Collapsed whether or not the first two values are null; it reads
        /// values[0] and values[1], so the binding needs at least two values.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] != null && values[1] != null)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IsGridEnabledConverter : IValueConverter
    {
        /// <summary>
        /// Returns strings, not bools; a null value gives "false", and any non-null value must be a
        /// StirrersTestState or the cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                StirrersTestState state = (StirrersTestState)value;
                if (state==StirrersTestState.ReadyState || state == StirrersTestState.StirrerTestFailedState)
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            else
            {
                return "false";
            }
        }
        /// <summary>
        /// Binding back is not supported and throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class IsGridVisibleConverter : IValueConverter
    {
        /// <summary>
        /// For example, ResetMechanicsState gives "Collapsed", StirrerTestRunningState gives
        /// "Visible", and null gives "Collapsed".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                StirrersTestState state = (StirrersTestState)value;
                if (state != StirrersTestState.ResetMechanicsState)
                {
                    return "Visible";
                }
                else
                {
                    return "Collapsed";
                }
            }
            else
            {
                return "Collapsed";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
