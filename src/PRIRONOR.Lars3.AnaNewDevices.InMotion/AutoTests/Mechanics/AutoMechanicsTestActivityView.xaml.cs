/*
 * Code-behind for the mechanics test view; it uses itself as its DataContext and passes
 * mouse-wheel scrolling on to the parent element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    public partial class AutoMechanicsTestActivityView : ActivityView
    {

        public AutoMechanicsTestActivityView()
        {
            InitializeComponent();
            DataContext = this;

        }

        void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled) return;
            // Marking the event handled stops the inner control from consuming the wheel; the copy
            // raised on the parent lets the outer container scroll instead.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };
            // Raise the MouseWheel event on the parent instead.
            (((Control)sender).Parent as UIElement)?.RaiseEvent(eventArg);
        }
    }
}
