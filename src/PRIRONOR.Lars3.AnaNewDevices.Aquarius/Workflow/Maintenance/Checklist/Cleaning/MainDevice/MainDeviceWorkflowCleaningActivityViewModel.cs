using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.MainDevice
{
    /// <summary>
    /// View model of the MainDeviceWorkflowCleaningActivity; the view is the module checklist view of its base.
    /// </summary>
    public class MainDeviceWorkflowCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesCleaningInstruction;

        protected override string ChecklistServiceManualNumber => "CleaningSopLink";

        public MainDeviceWorkflowCleaningActivityViewModel(MainDeviceWorkflowCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
