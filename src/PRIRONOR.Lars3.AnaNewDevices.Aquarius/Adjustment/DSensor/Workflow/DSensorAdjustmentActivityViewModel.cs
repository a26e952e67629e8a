using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DSensor.Workflow
{
    /// <summary>
    /// View model of the gain and offset of a polarized dSens sensor adjustment (see <see cref="ModuleAdjustmentActivityViewModel"/>).
    /// </summary>
    public class DSensorAdjustmentActivityViewModel : ModuleAdjustmentActivityViewModel
    {
        public DSensorAdjustmentActivityViewModel(DSensorAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager, AquariusText.ConnectedDSensDoesNotExistInDsm, AquariusText.ConnectedDSensHasDifferentCustomerId)
        {
        }
    }
}
