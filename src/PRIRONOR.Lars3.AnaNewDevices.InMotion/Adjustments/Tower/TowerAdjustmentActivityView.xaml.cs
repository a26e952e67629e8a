/*
 * Makes the view its own binding source and, when a preview mouse-wheel event reaches the handler,
 * forwards the wheel to the parent element so that an outer container scrolls.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.Tower
{
    public partial class TowerAdjustmentActivityView : ActivityView
    {
        public TowerAdjustmentActivityView ()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void OnPreviewMouseWheel(object sender,MouseWheelEventArgs e)
        {
            // Marking the event handled stops the inner control from scrolling. A fresh MouseWheel
            // event is then raised on the sender's parent, which must be a Control for the cast to
            // succeed.
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }
    }
}
