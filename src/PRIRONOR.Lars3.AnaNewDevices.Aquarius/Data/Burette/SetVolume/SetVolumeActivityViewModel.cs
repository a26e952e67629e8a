/*
 * Fills in the shared modify-data view model for the burette volume activity: the volume
 * instruction, the three burette messages for a burette missing from DSM, one with another
 * customer id, or none detected, and the fixed string "ServiceManual" as the checklist service
 * manual number.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume
{
    public class SetVolumeActivityViewModel : ModifyModuleDataBaseActivityViewModel
    {
        protected override string ChecklistServiceManualNumber => "ServiceManual";
        protected override string InstructionText => AquariusText.SetBuretteVolumeInstruction;
        protected override string NotInDsmInstruction => AquariusText.ConnectedBuretteDoesNotExistInDsm;
        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedBuretteHasDifferentCustomerId;
        protected override string NoModuleInstruction => AquariusText.NoBuretteDetected;
        public SetVolumeActivityViewModel(SetVolumeActivity activity, IMediaManager mediaManager,
            IEventNotifier eventNotifier) : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
