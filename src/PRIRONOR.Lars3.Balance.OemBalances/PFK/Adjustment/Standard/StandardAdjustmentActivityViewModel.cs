/*
 * Extends the standard adjustment view model so Proceed can also resume a paused device step.
 * Enablement adds the activity's waiting flag to the base rule, and Proceed chooses between the
 * activity's Continue and the base Proceed.
 */
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard
{
    public class StandardAdjustmentActivityViewModel : OemStandardAdjustmentBaseActivityViewModel
    {
        // FIELDS
        private readonly StandardAdjustmentActivity _standardAdjustmentActivity;

        // PROPERTIES
        public override bool CanChangeReferenceWeight => _standardAdjustmentActivity.CanChangeReferenceWeight;

        // CONSTRUCTORS
        public StandardAdjustmentActivityViewModel(StandardAdjustmentActivity activity, IEventNotifier eventNotifier) : base(activity, eventNotifier)
        {
            _standardAdjustmentActivity = activity;
        }
        public override bool CanProceed()
        {
            // Either condition is enough, so a pending continue enables Proceed even when the base
            // rule would not.
            return base.CanProceed() || _standardAdjustmentActivity.IsWaitingToContinue;
        }

        protected override void Proceed()
        {
            // Continue is chosen only for a paused step while the run is active; in the three
            // start states the base Proceed runs even if a continue is pending.
            if (_standardAdjustmentActivity.IsWaitingToContinue
                && _standardAdjustmentActivity.State != StandardAdjustmentState.Extra_NotStarted
                && _standardAdjustmentActivity.State != StandardAdjustmentState.Canceled
                && _standardAdjustmentActivity.State != StandardAdjustmentState.RepeatRequiredUserSupervisor)

            {
                // Async void, so this returns before the device answers; the refresh below
                // re-queries CanProceed with the flag already cleared by the adjustment.
                _standardAdjustmentActivity.Continue();
                ProceedCommand.RaiseCanExecuteChanged();
            }
            else
            {
                base.Proceed();
            }
        }
    }
}
