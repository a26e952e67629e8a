using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensation.Workflow
{
    /// <summary>
    /// Supplies the dDrive texts of the spindle compensation of a dDrive adjustment for each module state.
    /// </summary>
    public class SpindleCompensationAdjustmentActivityViewModel : ModifyModuleDataWorkflowBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.SpindleCompensationInstruction;
        protected override string NotInDsmInstruction => AquariusText.ConnectedDDriveDoesNotExistInDsm;
        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedDDriveHasDifferentCustomerId;
        protected override string NoModuleInstruction => AquariusText.NoDDriveDetectedDataActivity;
        protected override string SelectedModuleNotConnectedInstruction => AquariusText.SelectedDDrivesNotConnected;
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public SpindleCompensationAdjustmentActivityViewModel(SpindleCompensationAdjustmentActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
