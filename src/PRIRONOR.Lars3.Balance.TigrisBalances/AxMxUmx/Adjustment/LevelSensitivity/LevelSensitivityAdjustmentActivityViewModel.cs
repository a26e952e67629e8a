using PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.LevelSensitivity
{
    /// <summary>
    /// View model of the level sensitivity adjustment of the AX/MX/UMX balances, the base of the AX
    /// window one; all of it comes from the balance view model.
    /// </summary>
    public class LevelSensitivityAdjustmentActivityViewModel : global::PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivityViewModel
    {
        public LevelSensitivityAdjustmentActivityViewModel(LevelSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
