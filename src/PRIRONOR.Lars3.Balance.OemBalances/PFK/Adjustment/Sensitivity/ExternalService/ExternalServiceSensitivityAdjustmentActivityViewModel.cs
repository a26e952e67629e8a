/*
 * Decides when the Proceed command of the external-service sensitivity adjustment is enabled. It
 * routes Proceed either to the activity's Continue, for a device step paused mid-run, or to the
 * base Proceed. Both decisions read the activity's IsWaitingToContinue flag and its State.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustmentActivityViewModel : ExternalServiceSensitivityBaseAdjustmentActivityViewModel
    {
        // FIELD
        private readonly ExternalServiceSensitivityAdjustmentActivity _activity;

        // CONSTRUCTORS


        public ExternalServiceSensitivityAdjustmentActivityViewModel(ExternalServiceSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) : base(activity,
            eventNotifier, mediaManager)
        {
            _activity = activity;
        }

        // OVERRIDE METHODS
        public override bool CanProceed()
        {
            // The cast relies on the activity's Settings holding the external-service settings
            // type, which that property creates. With no tolerance in the specification, any
            // Tolerance validation error is cleared so it cannot hold HasErrors true below.
            if (((ExternalSensitivityAdjustmentSettings)((ExternalServiceSensitivityAdjustmentActivity)Activity).Settings).Specification.Tolerance == null)
            {
                ClearError(nameof(Tolerance));
            }

            // With no pending continue, a run can start only from an idle, error-free state, and a
            // finished one can be finished.
            if (!_activity.IsWaitingToContinue)
            {
                return (Activity.State == SensitivityAdjustmentState.Extra_NotStarted
                       || Activity.State == SensitivityAdjustmentState.Canceled
                       || Activity.State == SensitivityAdjustmentState.RepeatRequiredUserSupervisor
                       || Activity.State == SensitivityAdjustmentState.ReadyToFinish)
                       && !HasErrors
                       && (ErrorState == ErrorState.Ok || ErrorState == ErrorState.Warning);
            }
            // While a continue is pending, Proceed stays enabled whatever the state or validation
            // errors.
            return true;
        }

        // PROTECTED METHODS
        protected override void Proceed()
        {
            // Continue is used only for a paused step inside a running adjustment; in the three
            // start states, and whenever nothing is waiting, the base Proceed handles the click.
            if (this._activity.IsWaitingToContinue && this.Activity.State != SensitivityAdjustmentState.Extra_NotStarted && this.Activity.State != SensitivityAdjustmentState.Canceled && this.Activity.State != SensitivityAdjustmentState.RepeatRequiredUserSupervisor)
            {
                // Continue is async void and returns at its first await, so this line does not
                // wait for the device to answer.
                this._activity.Continue();
                // Makes the command query CanProceed again once the continue has been started.
                ProceedCommand.RaiseCanExecuteChanged();
            }
            else
            {
                base.Proceed();
            }
        }
    }
}
