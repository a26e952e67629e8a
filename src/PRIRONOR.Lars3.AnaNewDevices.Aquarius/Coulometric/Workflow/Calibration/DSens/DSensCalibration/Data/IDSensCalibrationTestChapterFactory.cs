using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration.Data
{
    /// <summary>
    /// The chapter factory of the dSens calibration of a coulometric titrator.
    /// </summary>
    public interface IDSensCalibrationTestChapterFactory : IAquariusBaseTestChapterFactory
    {
    }
}
