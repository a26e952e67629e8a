using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.Burette
{
    /// <summary>
    /// Supplies the Burette texts of the counters step for each module state.
    /// </summary>
    public class WorkflowSetCountersActivityViewModel : ModuleCountersBaseActivityViewModel
    {
        protected override string NotInDsmInstruction => AquariusText.ConnectedBuretteDoesNotExistInDsm;

        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedBuretteHasDifferentCustomerId;

        protected override string NoModuleInstruction => AquariusText.NoBuretteDetected;

        public WorkflowSetCountersActivityViewModel(WorkflowSetCountersActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
