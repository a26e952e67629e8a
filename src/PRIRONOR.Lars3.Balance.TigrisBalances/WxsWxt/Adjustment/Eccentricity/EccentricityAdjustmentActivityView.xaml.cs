/*
 * The view only loads its XAML. The view model passes this namespace's eccentricity adjustment
 * activity, the event notifier and the media manager unchanged to the shared base view model,
 * adding no behaviour.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Adjustment.Eccentricity
{
  using System.Windows.Controls;

  public partial class EccentricityAdjustmentActivityView : UserControl 
  {
    public EccentricityAdjustmentActivityView()
    {
      InitializeComponent();
    }
  }

  public class EccentricityAdjustmentActivityViewModel : PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment.EccentricityAdjustmentBaseActivityViewModel
  {
    public EccentricityAdjustmentActivityViewModel(EccentricityAdjustmentActivity activity, PRIRONOR.Lars3.IEventNotifier eventNotifier, PRIRONOR.Lars3.IMediaManager mediaManager)
      : base(activity, eventNotifier, mediaManager)
    {
    }
  }
}
