using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump
{
    /// <summary>
    /// View model of the DPumpWorkflowVisualChecksActivity; the view is the module checklist view of its base.
    /// </summary>
    public class DPumpWorkflowVisualChecksActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesVisualChecksInstruction;

        protected override string ChecklistServiceManualNumber => "MaintenancePreparationInstruction";

        public DPumpWorkflowVisualChecksActivityViewModel(DPumpWorkflowVisualChecksActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
