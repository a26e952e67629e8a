namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Stirrers
{
    using PRIRONOR.Lars3.Style.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for StirrersTestActivityView.xaml
    /// </summary>
    public partial class StirrersTestActivityView : ActivityView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StirrersTestActivityView"/> class.
        /// </summary>
        public StirrersTestActivityView()
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against the view itself.
            this.DataContext = this;
        }

        /// <summary>
        /// Forward mouse wheel scrolling to the parent element.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The ScrollViewer would otherwise consume every wheel turn. Marking the event handled
            // and re-raising it as MouseWheelEvent on the parent lets an outer container scroll.
            // Without a UIElement parent the event is dropped.
            if (!e.Handled)
            {
                e.Handled = true;

                MouseWheelEventArgs eventArg =
                    new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;

                UIElement parent = ((Control)sender).Parent as UIElement;
                if (parent != null)
                {
                    parent.RaiseEvent(eventArg);
                }
            }
        }
    }
}
