/*
 * Decides when the Proceed command of the external-user sensitivity adjustment is enabled. It
 * sends Proceed to the activity's Continue for a paused step, or to the base Proceed otherwise.
 * Validation errors for fields that the specification leaves empty are cleared before the
 * enablement rule is evaluated.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustmentActivityViewModel : ExternalUserSensitivityAdjustmentBaseActivityViewModel
    {
        //FIELD
        private readonly ExternalUserSensitivityAdjustmentActivity _activity;

        // OVERRIDE METHODS
        public override bool CanProceed()
        {
            // With no reference weight in the specification, any ConventionalWeight error is
            // cleared so it does not count in HasErrors; the casts rely on the activity's Settings
            // being the external-user settings type.
            if (((ExternalSensitivityAdjustmentSettings)((ExternalUserSensitivityAdjustmentActivity)Activity).Settings).Specification.ReferenceWeight == null)
            {
                ClearError(nameof(ConventionalWeight));
            }

            // The same rule for Tolerance: a tolerance missing from the specification leaves no
            // Tolerance error behind.
            if (((ExternalSensitivityAdjustmentSettings)((ExternalUserSensitivityAdjustmentActivity)Activity).Settings).Specification.Tolerance == null)
            {
                ClearError(nameof(Tolerance));
            }

            // With no pending continue, Proceed may only start a run from an idle state, or finish a
            // ready one, when there are no errors and the error state is Ok or Warning.
            if (!_activity.IsWaitingToContinue)
            {
                return (Activity.State == SensitivityAdjustmentState.Extra_NotStarted
                       || Activity.State == SensitivityAdjustmentState.Canceled
                       || Activity.State == SensitivityAdjustmentState.RepeatRequiredUserSupervisor
                       || Activity.State == SensitivityAdjustmentState.ReadyToFinish)
                       && !HasErrors
                       && (ErrorState == ErrorState.Ok || ErrorState == ErrorState.Warning);
            }
            // A pending continue enables Proceed regardless of state, HasErrors or ErrorState.
            return true;
        }


        // CONSTRUCTORS
        public ExternalUserSensitivityAdjustmentActivityViewModel(ExternalUserSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) : base(activity, eventNotifier,
            mediaManager)
        {
            _activity = activity;
        }

        // PROTECTED METHODS
        protected override void Proceed()
        {
            // For example, a device waiting in state ReadyToFinish is continued, while waiting in
            // Canceled falls through to the base Proceed.
            if (this._activity.IsWaitingToContinue && this.Activity.State != SensitivityAdjustmentState.Extra_NotStarted && this.Activity.State != SensitivityAdjustmentState.Canceled && this.Activity.State != SensitivityAdjustmentState.RepeatRequiredUserSupervisor)
            {
                // Async void, so this returns at the first await inside the activity, before the
                // device has answered.
                this._activity.Continue();
                // The adjustment clears IsWaitingToContinue before awaiting, so CanProceed is
                // re-queried with the updated flag.
                ProceedCommand.RaiseCanExecuteChanged();
            }
            else
            {
                base.Proceed();
            }
        }
    }
}
