using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonHomePosition.Workflow
{
    /// <summary>
    /// View model of the piston home position of a dDrive adjustment (see <see cref="ModuleAdjustmentActivityViewModel"/>).
    /// </summary>
    public class DDriveAdjustmentActivityViewModel : ModuleAdjustmentActivityViewModel
    {
        public DDriveAdjustmentActivityViewModel(DDriveAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager, AquariusText.ConnectedDDriveDoesNotExistInDsm, AquariusText.ConnectedDDriveHasDifferentCustomerId)
        {
        }
    }
}
