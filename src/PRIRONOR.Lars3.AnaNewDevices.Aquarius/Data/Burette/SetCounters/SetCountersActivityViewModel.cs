/*
 * Gives the shared counters view model its burette messages for a burette missing from DSM, one
 * with a different customer id, and no burette detected. Unlike the serial number and volume view
 * models, it sets no instruction text of its own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters
{
    public class SetCountersActivityViewModel : ModuleCountersBaseActivityViewModel
    {
        protected override string NotInDsmInstruction => AquariusText.ConnectedBuretteDoesNotExistInDsm;
        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedBuretteHasDifferentCustomerId;
        protected override string NoModuleInstruction => AquariusText.NoBuretteDetected;
        public SetCountersActivityViewModel(SetCountersActivity activity, IMediaManager mediaManager,
            IEventNotifier eventNotifier) : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
