/*
 * Chooses the instruction shown in the burette test view. While no test is running, it checks the
 * activity's module state. If a connected burette is not in DSM or has a customer id different
 * from the EVA, it returns a warning with the finish hint; otherwise it returns the normal
 * instruction. During a test the base class supplies the instruction.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette
{
    public abstract class BuretteTestBaseActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly BuretteTestBaseActivity _activity;

        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public override Instruction Instruction
        {
            get
            {
                // The DSM check comes first, so a module failing both checks shows only the DSM
                // message.
                if (!IsTestRunning)
                {
                    if (!_activity.ModulesAreInDsm)
                    {
                        return new Instruction($"{AquariusText.ConnectedBuretteDoesNotExistInDsm}\n{AquariusText.BuretteFunctionalTestsInstruction}", 
                           AquariusText.ClickFinishToEndTheTask, InstructionCharacter.Exclamation);
                    }
                    if (!_activity.ModulesHaveSameCustomerIdAsEva)
                    {
                        return new Instruction($"{AquariusText.ConnectedBuretteHasDifferentCustomerId}\n{AquariusText.BuretteFunctionalTestsInstruction}",
                            AquariusText.ClickFinishToEndTheTask, InstructionCharacter.Exclamation);
                    }
                    return new Instruction(AquariusText.BuretteFunctionalTestsInstruction, AquariusText.ClickFinishToEndTheTask); 
                }
                return base.Instruction;
            }
        }

        public BuretteTestBaseActivityViewModel(BuretteTestBaseActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
