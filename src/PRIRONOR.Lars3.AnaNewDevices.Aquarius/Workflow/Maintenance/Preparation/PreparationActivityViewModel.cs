using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Preparation
{
    /// <summary>
    /// View model of the preparation of the maintenance.
    /// </summary>
    public class PreparationActivityViewModel : ChecklistActivityViewModel
    {
        public PreparationActivityViewModel(PreparationActivity activity)
            : base(activity)
        {
        }

        public override Instruction Instruction => new Instruction(AquariusText.PreparationInstruction, AquariusText.ClickFinishToEndTheTask);
    }
}
