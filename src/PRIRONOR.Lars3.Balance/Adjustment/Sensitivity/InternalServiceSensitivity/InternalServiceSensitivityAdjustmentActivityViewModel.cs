using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity
{
    /// <summary>
    /// View model of the adjustment with the built-in weights: Start runs it, Finish ends it, as the
    /// sensitivity adjustment view model base offers them.
    /// </summary>
    public class InternalServiceSensitivityAdjustmentActivityViewModel : SensitivityAdjustmentActivityViewModelBase
    {
        public InternalServiceSensitivityAdjustmentActivityViewModel(InternalServiceSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier)
            : base(activity, eventNotifier)
        {
        }
    }
}
