using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonHomePosition.Workflow
{
    /// <summary>
    /// View model of the piston home position of a dDrive adjustment: while no adjustment runs it asks to start it, and flags a
    /// module that is not in DSM or belongs to another customer; the view is the checklist test view.
    /// </summary>
    public class DDriveAdjustmentActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly DDriveAdjustmentActivity _activity;

        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public override Instruction Instruction
        {
            get
            {
                if (IsTestRunning)
                {
                    return new Instruction(AquariusText.AdjustmentIsRunning, AquariusText.PerformAdjustmentAndReturnToLars);
                }
                if (!_activity.ModulesAreInDsm)
                {
                    return new Instruction(AquariusText.ConnectedDDriveDoesNotExistInDsm + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                {
                    return new Instruction(AquariusText.ConnectedDDriveHasDifferentCustomerId + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                return new Instruction(AquariusText.ClickAdjustmentButtonToStartAdjustment, AquariusText.AfterAdjustmentsClickFinish);
            }
        }

        public DDriveAdjustmentActivityViewModel(DDriveAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
