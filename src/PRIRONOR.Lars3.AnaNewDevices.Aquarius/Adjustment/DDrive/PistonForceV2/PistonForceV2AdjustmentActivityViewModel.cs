/*
 * Builds the instruction shown beside the piston force V2 adjustment checklist. The choice depends
 * on whether a test is running and on the DSM and customer ID checks held by the activity. The
 * constructor stores the activity, so the Instruction getter reads those checks again each time it
 * is evaluated.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForceV2
{
    public class PistonForceV2AdjustmentActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        /// <summary>
        /// Holds the concrete activity so its ModulesAreInDsm and ModulesHaveSameCustomerIdAsEva
        /// flags can be read.
        /// </summary>
        private readonly PistonForceV2AdjustmentActivity _activity;

        protected override string ChecklistServiceManualNumber => "ServiceManual";
        public override bool ShowRemarks => true;

        public override Instruction Instruction
        {
            get
            {
                // The order of checks sets precedence: a running test wins over the DSM check, and
                // a drive missing from DSM wins over a customer ID mismatch, so at most one
                // warning shows. Example: running and not in DSM gives the running text only.
                if (IsTestRunning)
                {
                    return new Instruction(AquariusText.AdjustmentIsRunning, AquariusText.PerformAdjustmentAndReturnToLars);
                }
                if (!_activity.ModulesAreInDsm)
                {
                    // The warning goes before the normal start prompt, joined with a newline, and
                    // is marked Info, so the user is still told to start the adjustment.
                    return new Instruction(AquariusText.ConnectedDDriveDoesNotExistInDsm + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                {
                    return new Instruction(AquariusText.ConnectedDDriveHasDifferentCustomerId + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }

                // Reached only when both checks pass; uses the two-argument form with no
                // InstructionCharacter.
                return new Instruction(AquariusText.ClickAdjustmentButtonToStartAdjustment, AquariusText.AfterAdjustmentsClickFinish);
            }
        }

        public PistonForceV2AdjustmentActivityViewModel(PistonForceV2AdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
