using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// Runs the dSens calibration while the calibration data is exchanged with a connected calibration
    /// program (direct connect).
    /// </summary>
    public interface IDirectConnectDSensCalibrationMethodExecutor : IDSensCalibrationMethodExecutor, IDirectConnectMethodExecutorBase
    {
    }
}
