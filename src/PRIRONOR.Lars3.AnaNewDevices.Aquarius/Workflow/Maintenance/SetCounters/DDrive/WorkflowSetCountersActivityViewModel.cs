using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.DDrive
{
    /// <summary>
    /// Supplies the dDrive texts of the counters step for each module state.
    /// </summary>
    public class WorkflowSetCountersActivityViewModel : ModuleCountersBaseActivityViewModel
    {
        protected override string NotInDsmInstruction => AquariusText.ConnectedDDriveDoesNotExistInDsm;

        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedDDriveHasDifferentCustomerId;

        protected override string NoModuleInstruction => AquariusText.NoDDriveDetected;

        public WorkflowSetCountersActivityViewModel(WorkflowSetCountersActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
