/*
 * View model for the PFK linearity adjustment that lets the proceed action also resume an
 * adjustment waiting for the user, and otherwise proceeds as its base does.
 */
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Linearity
{
    public class LinearityAdjustmentActivityViewModel : LinearityBaseAdjustmentActivityViewModel
    {
        private readonly LinearityAdjustmentActivity _linearityActivity;

        public LinearityAdjustmentActivityViewModel(LinearityAdjustmentActivity activity, IEventNotifier eventNotifier) : base(activity, eventNotifier)
        {
            _linearityActivity = activity;
        }

        public override bool CanProceed()
        {
            // Proceeding is allowed when the base allows it or when the adjustment is waiting.
            return base.CanProceed() || _linearityActivity.IsWaitingToContinue;
        }

        protected override void Proceed()
        {
            // Resumes only when the adjustment is waiting and the activity is in neither the
            // Continue nor the Save state; the command's can-execute state is then refreshed.
            if (_linearityActivity.IsWaitingToContinue && _linearityActivity.State != PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityState.Continue && _linearityActivity.State != PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityState.Save)
            {
                _linearityActivity.Continue();
                ProceedCommand.RaiseCanExecuteChanged();
            }
            else
            {
                base.Proceed();
            }
        }
    }
}
