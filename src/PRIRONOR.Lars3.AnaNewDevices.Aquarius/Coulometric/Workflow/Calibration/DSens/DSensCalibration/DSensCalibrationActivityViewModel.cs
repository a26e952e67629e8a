using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration
{
    /// <summary>
    /// View model of the dSens calibration dashboard.
    /// </summary>
    public class DSensCalibrationActivityViewModel : SingleModuleFunctionalTestBaseActivityViewModel
    {
        public DSensCalibrationActivityViewModel(DSensCalibrationActivity activity)
            : base(activity)
        {
        }
    }
}
