using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration.Data
{
    /// <summary>
    /// The dSens calibration workflow (one chapter).
    /// </summary>
    public class DSensCalibrationWorkflow : SingleModuleFunctionalTestBaseWorkflow, IDSensCalibrationWorkflow
    {
        public override string Name => AquariusText.CalibrateDSensTitle;

        public DSensCalibrationWorkflow(IDSensCalibrationTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
        }
    }
}
