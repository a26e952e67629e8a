/*
 * Adapts the external-service adjustment activity for the screen. It picks the instruction text
 * from the activity's state. Once the activity reaches Completed, where the running adjustment
 * waits, it turns the Proceed action into Finish. All other states keep the base view model's
 * behavior.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
    {
        /// <summary>
        /// A non-empty base instruction wins; otherwise ServiceModeEnsured shows the switching
        /// instruction, Adjusting shows the proceeding text, and every other state shows an empty
        /// instruction.
        /// </summary>
        public override Instruction Instruction =>
            base.Instruction.Text != string.Empty
                ? base.Instruction
                : (Activity.State == SensitivityAdjustmentState.ServiceModeEnsured
                    ? new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.SwitchingToServiceModeInstruction)
                    : Activity.State == SensitivityAdjustmentState.Adjusting
                        ? new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.AdjustmentProceeding)
                        : new Instruction(""));

        public ExternalServiceSensitivityAdjustmentActivityViewModel(ExternalServiceSensitivityAdjustmentActivity activity,
                                                                     IEventNotifier eventNotifier,
                                                                     IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }

        /// <summary>
        /// The adjustment ends in Completed, from where Proceed finishes it (with its record).
        /// </summary>
        public override bool CanProceed()
        {
            // Completed enables Proceed even when the base check would not.
            return Activity.State == SensitivityAdjustmentState.Completed || base.CanProceed();
        }

        public override string ProceedLabel =>
            Activity.State == SensitivityAdjustmentState.Completed ? PRIRONOR.Lars3.Balance.Properties.Text.Finish : base.ProceedLabel;

        protected override void Proceed()
        {
            // Returning right after Finish keeps the base Proceed from also acting on the
            // Completed state.
            if (Activity.State == SensitivityAdjustmentState.Completed)
            {
                Activity.Finish();
                return;
            }

            base.Proceed();
        }
    }
}
