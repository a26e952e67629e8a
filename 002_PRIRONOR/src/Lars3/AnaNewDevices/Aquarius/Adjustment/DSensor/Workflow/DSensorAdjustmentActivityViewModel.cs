using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DSensor.Workflow
{
    /// <summary>
    /// View model of the gain and offset of a polarized dSens sensor adjustment: while no adjustment runs it asks to start it, and flags a
    /// module that is not in DSM or belongs to another customer; the view is the checklist test view.
    /// </summary>
    public class DSensorAdjustmentActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly DSensorAdjustmentActivity _activity;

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
                    return new Instruction(AquariusText.ConnectedDSensDoesNotExistInDsm + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                {
                    return new Instruction(AquariusText.ConnectedDSensHasDifferentCustomerId + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                return new Instruction(AquariusText.ClickAdjustmentButtonToStartAdjustment, AquariusText.AfterAdjustmentsClickFinish);
            }
        }

        public DSensorAdjustmentActivityViewModel(DSensorAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
