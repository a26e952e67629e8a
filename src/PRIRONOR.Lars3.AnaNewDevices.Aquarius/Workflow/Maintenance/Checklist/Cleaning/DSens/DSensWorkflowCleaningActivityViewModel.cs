using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DSens
{
    /// <summary>
    /// View model of the DSensWorkflowCleaningActivity; the view is the module checklist view of its base.
    /// </summary>
    public class DSensWorkflowCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesCleaningInstruction;

        protected override string ChecklistServiceManualNumber => "CleaningSopLink";

        public DSensWorkflowCleaningActivityViewModel(DSensWorkflowCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
