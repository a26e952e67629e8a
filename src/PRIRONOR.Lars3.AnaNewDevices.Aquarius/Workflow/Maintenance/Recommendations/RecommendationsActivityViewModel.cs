using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Recommendations
{
    /// <summary>
    /// View model of the recommendations step.
    /// </summary>
    public class RecommendationsActivityViewModel : ChecklistActivityViewModel
    {
        public RecommendationsActivityViewModel(RecommendationsActivity activity)
            : base(activity)
        {
        }

        public override Instruction Instruction => new Instruction(AquariusText.RecommendationsInstruction, AquariusText.ClickFinishToEndTheTask);
    }
}
