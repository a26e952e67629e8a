using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    /// <summary>
    /// The calibration of a dSens sensor input.
    /// </summary>
    public interface IDSensCalibrationList : ITestList
    {
    }
}
