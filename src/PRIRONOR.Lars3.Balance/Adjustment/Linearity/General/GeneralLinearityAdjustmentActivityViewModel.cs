/*
 * View model for the general linearity adjustment. It ties the base linearity view model to this
 * activity type and the event notifier.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.Linearity.General
{
    using BaseClasses.Linearity.Adjustment;

    public class GeneralLinearityAdjustmentActivityViewModel : LinearityBaseAdjustmentActivityViewModel
    {
        public GeneralLinearityAdjustmentActivityViewModel( GeneralLinearityAdjustmentActivity activity, IEventNotifier eventNotifier ) : base( activity, eventNotifier )
        {
        }
    }
}
