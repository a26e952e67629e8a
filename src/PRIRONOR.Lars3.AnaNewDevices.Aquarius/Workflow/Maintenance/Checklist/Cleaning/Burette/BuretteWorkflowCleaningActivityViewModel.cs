using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.Burette
{
    /// <summary>
    /// View model of the BuretteWorkflowCleaningActivity; the view is the module checklist view of its base.
    /// </summary>
    public class BuretteWorkflowCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesCleaningInstruction;

        protected override string ChecklistServiceManualNumber => "CleaningSopLink";

        public BuretteWorkflowCleaningActivityViewModel(BuretteWorkflowCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
