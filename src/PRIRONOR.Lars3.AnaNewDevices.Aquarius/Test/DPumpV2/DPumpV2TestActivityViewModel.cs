/*
 * Chooses what the DPump test screen tells the user before a run starts, from two flags on the
 * activity; during a run it defers to the base view model.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2
{
    public class DPumpV2TestActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly DPumpV2TestActivity _activity;

        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public override Instruction Instruction
        {
            get
            {
                if (!IsTestRunning)
                {
                    // Checked first, so a module missing from DSM shows only this error, even if
                    // its customer ID also differs.
                    if (!_activity.ModulesAreInDsm)
                    {
                        return new Instruction(AquariusText.ConnectedDPumpDoesNotExistInDsm, InstructionCharacter.NOK);
                    }

                    if (!_activity.ModulesHaveSameCustomerIdAsEva)
                    {
                        // The mismatch is flagged NOK, yet the test instructions and the finish
                        // prompt are still shown alongside it.
                        return new Instruction(
                            AquariusText.ConnectedDPumpHasDifferentCustomerId + "\n" + AquariusText.DDriveFunctionalTestsInstruction,
                            AquariusText.ClickFinishToEndTheTask,
                            InstructionCharacter.NOK);
                    }
                    
                    return new Instruction(AquariusText.DDriveFunctionalTestsInstruction, AquariusText.ClickFinishToEndTheTask);
                }

                // While a test runs, the base view model decides the text.
                return base.Instruction;
            }
        }

        public DPumpV2TestActivityViewModel(DPumpV2TestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
