using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensationV2
{
    /// <summary>
    /// View model of the spindle compensation of a dDrive (firmware version 2 and later) adjustment (see <see cref="ModuleAdjustmentActivityViewModel"/>).
    /// </summary>
    public class SpindleCompensationV2AdjustmentActivityViewModel : ModuleAdjustmentActivityViewModel
    {
        public SpindleCompensationV2AdjustmentActivityViewModel(SpindleCompensationV2AdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager, AquariusText.ConnectedDDriveDoesNotExistInDsm, AquariusText.ConnectedDDriveHasDifferentCustomerId)
        {
        }
    }
}
