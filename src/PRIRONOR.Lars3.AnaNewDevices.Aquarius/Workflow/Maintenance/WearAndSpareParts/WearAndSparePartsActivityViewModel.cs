using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.WearAndSpareParts
{
    /// <summary>
    /// View model of the wear and spare parts step.
    /// </summary>
    public class WearAndSparePartsActivityViewModel : ChecklistActivityViewModel
    {
        public WearAndSparePartsActivityViewModel(WearAndSparePartsActivity activity)
            : base(activity)
        {
        }

        public override Instruction Instruction => new Instruction(AquariusText.PrepareWearAndSpareParts, AquariusText.ClickFinishToEndTheTask);
    }
}
