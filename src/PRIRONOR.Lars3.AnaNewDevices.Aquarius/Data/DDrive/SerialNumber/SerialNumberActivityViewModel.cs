/*
 * Supplies the D-Drive texts to the shared serial number view model: the common serial number
 * instruction and the messages for a D-Drive missing from DSM, one with a different customer id,
 * and no D-Drive detected.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SerialNumber
{
    public class SerialNumberActivityViewModel : ModuleSerialNumberBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.SerialNumberInstruction;
        protected override string NotInDsmInstruction => AquariusText.ConnectedDDriveDoesNotExistInDsm;
        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedDDriveHasDifferentCustomerId;
        protected override string NoModuleInstruction => AquariusText.NoDDriveDetectedDataActivity;
        public SerialNumberActivityViewModel(SerialNumberActivity activity, IMediaManager mediaManager,
            IEventNotifier eventNotifier) : base(activity,mediaManager,eventNotifier)
        {
        }
    }
}
