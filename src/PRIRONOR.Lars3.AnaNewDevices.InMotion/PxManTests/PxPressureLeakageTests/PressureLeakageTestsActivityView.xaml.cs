/*
 * Code-behind for the activity view. After loading the XAML it sets itself as its own DataContext,
 * and it forwards mouse-wheel input from the sending control to that control's parent, so the
 * wheel reaches the surrounding content instead of stopping at the control.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    /// <summary>
    /// Interaktionslogik für PressureLeakageTestsActivityView.xaml
    /// </summary>
    public partial class PressureLeakageTestsActivityView : ActivityView
    {
        public PressureLeakageTestsActivityView()
        {
            InitializeComponent();
            // Bindings without an explicit source therefore resolve against the view itself.
            DataContext = this;
        }

        /// <summary>
        /// Marks the original event handled and raises a new MouseWheelEvent with the same delta on
        /// the sender's logical parent. If that parent is not a UIElement, nothing is raised and
        /// the wheel input is dropped.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                (((Control)sender).Parent as UIElement)?.RaiseEvent(eventArg);
            }
        }
    }
}
