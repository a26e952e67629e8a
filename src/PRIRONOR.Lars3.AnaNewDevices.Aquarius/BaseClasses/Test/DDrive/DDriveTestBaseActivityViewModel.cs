using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive
{
    /// <summary>
    /// View model of the dDrive functional tests: before a test runs it warns when a dDrive is not
    /// in DSM or belongs to another customer.
    /// </summary>
    public abstract class DDriveTestBaseActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly DDriveTestBaseActivity _activity;

        /// <inheritdoc/>
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        /// <inheritdoc/>
        public override Instruction Instruction
        {
            get
            {
                if (!IsTestRunning)
                {
                    if (!_activity.ModulesAreInDsm)
                    {
                        return new Instruction($"{AquariusText.ConnectedDDriveDoesNotExistInDsm}\n{AquariusText.DDriveFunctionalTestsInstruction}",
                            AquariusText.ClickFinishToEndTheTask, InstructionCharacter.Exclamation);
                    }
                    if (!_activity.ModulesHaveSameCustomerIdAsEva)
                    {
                        return new Instruction($"{AquariusText.ConnectedDDriveHasDifferentCustomerId}\n{AquariusText.DDriveFunctionalTestsInstruction}",
                            AquariusText.ClickFinishToEndTheTask, InstructionCharacter.Exclamation);
                    }
                    return new Instruction(AquariusText.DDriveFunctionalTestsInstruction, AquariusText.ClickFinishToEndTheTask);
                }
                return base.Instruction;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DDriveTestBaseActivityViewModel"/> class.
        /// </summary>
        protected DDriveTestBaseActivityViewModel(DDriveTestBaseActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
