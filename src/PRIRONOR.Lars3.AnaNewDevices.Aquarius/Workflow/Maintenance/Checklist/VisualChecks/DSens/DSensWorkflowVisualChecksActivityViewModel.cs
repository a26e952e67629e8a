using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens
{
    /// <summary>
    /// View model of the DSensWorkflowVisualChecksActivity; the view is the module checklist view of its base.
    /// </summary>
    public class DSensWorkflowVisualChecksActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesVisualChecksInstruction;

        protected override string ChecklistServiceManualNumber => "MaintenancePreparationInstruction";

        public DSensWorkflowVisualChecksActivityViewModel(DSensWorkflowVisualChecksActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
