using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DPump
{
    /// <summary>
    /// View model of the DPumpWorkflowCleaningActivity; the view is the module checklist view of its base.
    /// </summary>
    public class DPumpWorkflowCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesCleaningInstruction;

        protected override string ChecklistServiceManualNumber => "CleaningSopLink";

        public DPumpWorkflowCleaningActivityViewModel(DPumpWorkflowCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
