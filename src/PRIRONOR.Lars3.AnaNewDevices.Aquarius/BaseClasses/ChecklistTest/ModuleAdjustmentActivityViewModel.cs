using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// View model of a module adjustment run by its device method: while no adjustment runs it asks to start it, and flags a
    /// module that is not in DSM or belongs to another customer; the view is the checklist test view.
    /// </summary>
    public abstract class ModuleAdjustmentActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly ChecklistTestBaseActivity _activity;
        private readonly string _moduleNotInDsmText;
        private readonly string _otherCustomerText;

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
                    return new Instruction(_moduleNotInDsmText + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                if (!_activity.ModulesHaveSameCustomerIdAsEva)
                {
                    return new Instruction(_otherCustomerText + "\n" + AquariusText.ClickAdjustmentButtonToStartAdjustment,
                        AquariusText.AfterAdjustmentsClickFinish, InstructionCharacter.Info);
                }
                return new Instruction(AquariusText.ClickAdjustmentButtonToStartAdjustment, AquariusText.AfterAdjustmentsClickFinish);
            }
        }

        /// <param name="moduleNotInDsmText">Says that the connected module is not in DSM.</param>
        /// <param name="otherCustomerText">Says that the connected module belongs to another customer.</param>
        protected ModuleAdjustmentActivityViewModel(ChecklistTestBaseActivity activity, IMediaManager mediaManager,
            string moduleNotInDsmText, string otherCustomerText)
            : base(activity, mediaManager)
        {
            _activity = activity;
            _moduleNotInDsmText = moduleNotInDsmText;
            _otherCustomerText = otherCustomerText;
        }
    }
}
