using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.Burette
{
    /// <summary>
    /// View model of the BuretteWorkflowVisualChecksActivity; the view is the module checklist view of its base.
    /// </summary>
    public class BuretteWorkflowVisualChecksActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesVisualChecksInstruction;

        protected override string ChecklistServiceManualNumber => "MaintenancePreparationInstruction";

        public BuretteWorkflowVisualChecksActivityViewModel(BuretteWorkflowVisualChecksActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
