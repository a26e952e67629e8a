/*
 * Supplies the burette texts to the shared serial number view model: the general instruction, plus
 * the messages for a connected burette missing from DSM, one with a different customer id, and no
 * burette detected. The instruction text is the same one the D-Drive view model uses.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    public class SerialNumberActivityViewModel : ModuleSerialNumberBaseActivityViewModel
    {


        protected override string InstructionText => AquariusText.SerialNumberInstruction;

        protected override string NotInDsmInstruction => AquariusText.ConnectedBuretteDoesNotExistInDsm;

        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedBuretteHasDifferentCustomerId;

        protected override string NoModuleInstruction => AquariusText.NoBuretteDetected;
        public SerialNumberActivityViewModel(SerialNumberActivity activity, IMediaManager mediaManager,
            IEventNotifier eventNotifier) : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
