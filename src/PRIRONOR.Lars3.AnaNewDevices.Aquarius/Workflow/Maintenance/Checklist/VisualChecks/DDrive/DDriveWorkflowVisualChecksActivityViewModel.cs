using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive
{
    /// <summary>
    /// View model of the DDriveWorkflowVisualChecksActivity; the view is the module checklist view of its base.
    /// </summary>
    public class DDriveWorkflowVisualChecksActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesVisualChecksInstruction;

        protected override string ChecklistServiceManualNumber => "MaintenancePreparationInstruction";

        public DDriveWorkflowVisualChecksActivityViewModel(DDriveWorkflowVisualChecksActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
