/*
 * Code-behind for the cover-up test view: binds the view to itself and passes mouse-wheel
 * scrolling from an inner control up to its parent, so an outer scroll container keeps scrolling.
 */
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps
{
    /// <summary>
    ///     Interaktionslogik für CoverUpsTestActivityView.xaml
    /// </summary>
    public partial class CoverUpsTestActivityView : ActivityView
    {
        public CoverUpsTestActivityView()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marked handled so the inner control does not consume the wheel, then re-raised
                // as a new event on the parent.
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = ((System.Windows.Controls.Control) sender).Parent as System.Windows.UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }
        
    }
}
