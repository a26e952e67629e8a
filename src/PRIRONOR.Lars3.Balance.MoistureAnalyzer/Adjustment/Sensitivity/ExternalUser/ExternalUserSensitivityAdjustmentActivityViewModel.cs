/*
 * Adds no behavior to the shared view model. It only narrows the constructor to this project's
 * ExternalUserSensitivityAdjustmentActivity and forwards the activity, event notifier and media
 * manager to the base.
 */
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustmentActivityViewModel
        : global::PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivityViewModel
	{
        public ExternalUserSensitivityAdjustmentActivityViewModel(ExternalUserSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager) { }
    }
}
