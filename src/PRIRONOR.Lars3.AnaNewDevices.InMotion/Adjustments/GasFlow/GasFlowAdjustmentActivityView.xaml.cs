/*
 * View bound to itself that passes mouse wheel scrolling from inner controls to their parent.
 */
using System.Windows;
using System.Windows.Input;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.GasFlow
{
  public partial class GasFlowAdjustmentActivityView : PRIRONOR.Lars3.Style.Controls.ActivityView
  {
    public GasFlowAdjustmentActivityView()
    {
      this.InitializeComponent();
      this.DataContext = this;
    }

    /// <summary>
    /// Re-raises the wheel event as MouseWheel on the sender's parent so the outer container
    /// scrolls; sender must be a Control.
    /// </summary>
    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (e.Handled)
        return;
      e.Handled = true;
      MouseWheelEventArgs mouseWheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
      {
        RoutedEvent = UIElement.MouseWheelEvent,
        Source = sender
      };
      (((System.Windows.Controls.Control) sender).Parent as UIElement)?.RaiseEvent(mouseWheelEventArgs);
    }
  }
}
