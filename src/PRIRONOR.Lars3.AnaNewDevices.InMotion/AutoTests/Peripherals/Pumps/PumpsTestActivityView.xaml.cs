using System.Windows;
using System.Windows.Input;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps
{
    /// <summary>
    /// Interaction logic for PumpsTestActivityView.xaml
    /// </summary>
    public partial class PumpsTestActivityView
    {
        public PumpsTestActivityView()
        {
            InitializeComponent();
            // The view binds to itself rather than to a separate view model.
            DataContext = this;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Get the original event. From here we decide if it has been handled or not                            
            if (e.Handled == false)
            {
                //Create a new event from the original one
                e.Handled = true;

                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };

                //Get who has initially launched the event and get the UIElement type associated to this
                System.Windows.Controls.Control originalSource = sender as System.Windows.Controls.Control;
                // Parent is null when the sender is not in a logical tree, and then the event is
                // dropped.
                UIElement parent = originalSource.Parent as UIElement;

                //Get the ancestor and raise its event
                parent?.RaiseEvent(eventArg);
            }
        }
    }
}
