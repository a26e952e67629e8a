/*
 * Supplies DPump-specific instruction texts to the shared module-counters view model. There is one
 * text each for a connected DPump absent from DSM, one with a different customer ID, and no DPump
 * detected. The constructor forwards the DPump activity, media manager and event notifier to the
 * base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.DPump
{
    public class WorkflowSetCountersActivityViewModel : ModuleCountersBaseActivityViewModel
    {
        protected override string NotInDsmInstruction => AquariusText.ConnectedDPumpDoesNotExistInDsm;

        protected override string
            HasDifferentCustomerIdInstruction => AquariusText.ConnectedDPumpHasDifferentCustomerId;

        protected override string NoModuleInstruction => AquariusText.NoDPumpDetected;

        public WorkflowSetCountersActivityViewModel(WorkflowSetCountersActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier) : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
