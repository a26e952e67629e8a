/*
 * Gives the shared counters view model its D-Drive messages for a module missing from DSM, one
 * with a different customer id, and none detected. Like the burette counters view model, it sets
 * no instruction text.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SetCounters
{
    public class SetCountersActivityViewModel : ModuleCountersBaseActivityViewModel
    {
        protected override string NotInDsmInstruction => AquariusText.ConnectedDDriveDoesNotExistInDsm;
        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedDDriveHasDifferentCustomerId;
        protected override string NoModuleInstruction => AquariusText.NoDDriveDetectedDataActivity;
        public SetCountersActivityViewModel(SetCountersActivity activity, IMediaManager mediaManager,
            IEventNotifier eventNotifier) : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
