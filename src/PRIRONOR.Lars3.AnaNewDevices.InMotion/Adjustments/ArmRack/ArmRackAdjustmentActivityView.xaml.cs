/*
 * Loads the view's markup and makes the view its own data context for bindings.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.ArmRack
{
  public partial class ArmRackAdjustmentActivityView : PRIRONOR.Lars3.Style.Controls.ActivityView
  {
    public ArmRackAdjustmentActivityView()
    {
      this.InitializeComponent();
      this.DataContext = this;
    }
  }
}
