using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RotationPosition
{
    /// <summary>
    /// Interaction logic for RotationPositionAdjustmentActivityView.xaml
    /// </summary>
    public partial class RotationPositionAdjustmentActivityView
    {
        /// <summary>
        /// The constructor for the view
        /// </summary>
        public RotationPositionAdjustmentActivityView()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Relays the mousewheel event to the parent ScrollViewer to scroll for every child
        /// This event is required since nested Scrollviewers are not supported by default.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Events another handler already consumed are left alone.
            if( e.Handled )
            {
                return;
            }

            // Marking the original handled keeps the inner ScrollViewer from consuming the wheel;
            // the copy below is raised on the parent so the outer ScrollViewer scrolls instead.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender };
            var parent = ((Control)sender).Parent as UIElement;
            parent?.RaiseEvent(eventArg);
        }
    }
}
