/*
 * Code-behind for the barcode/RFID test view, plus value converters that map BarcodeRfIdTestState
 * to enabled and visibility values for the XAML. The view binds to itself as its data context. It
 * also forwards mouse wheel input to the parent element so an outer container can scroll.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using System.Windows.Controls.Primitives;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId
{
    /// <summary>
    /// Interaction logic for BarcodeRfIdTestActivityView.xaml
    /// </summary>
    public partial class BarcodeRfIdTestActivityView
    {
        public BarcodeRfIdTestActivityView()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the view itself.
            DataContext = this;
        }

        /// <summary>
        /// Marks the wheel event handled so the inner control does not scroll, then raises a copy
        /// of it on the sender's parent so the outer container scrolls instead; with no UIElement
        /// parent the wheel input is dropped.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled) return;
            e.Handled = true;
            var eventArg =
                new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
            var parent = ((Control)sender).Parent as UIElement;
            parent?.RaiseEvent(eventArg);
        }
    }

    /// <summary>
    /// Returns Visibility.Collapsed whatever the two bound values are, null or not.
    /// </summary>
    public class AlwaysCollapsedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0]==null||values[1] == null )
            {
                return Visibility.Collapsed;
            }
            return  Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns the string "true" only in ReadyState or one of the four failed states, so the grid
    /// stays disabled while a test is started or running and during a mechanics reset; a null value
    /// gives "false".
    /// </summary>
    public class IsGridEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if ((BarcodeRfIdTestState) value == BarcodeRfIdTestState.ReadyState ||
                    (BarcodeRfIdTestState) value == BarcodeRfIdTestState.BarcodeOuterTestFailedState||
                    (BarcodeRfIdTestState) value == BarcodeRfIdTestState.BarcodeInnerTestFailedState||
                    (BarcodeRfIdTestState) value == BarcodeRfIdTestState.SmartSampleInnerTestFailedState||
                    (BarcodeRfIdTestState) value == BarcodeRfIdTestState.SmartSampleOuterTestFailedState)
                    return "true";
                return "false";
            }
            return "false";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns "Collapsed" while the mechanics reset or when the value is null, and "Visible" in
    /// every other state.
    /// </summary>
    public class IsGridVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if ((BarcodeRfIdTestState) value == BarcodeRfIdTestState.ResetMechanicsState)
                    return "Collapsed";
                return "Visible";
            }
            return "Collapsed";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
