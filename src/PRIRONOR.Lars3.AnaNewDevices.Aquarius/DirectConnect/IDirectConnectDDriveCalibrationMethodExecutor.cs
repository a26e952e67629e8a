using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DDrive;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// Runs the dDrive calibration while the calibration data is exchanged with a connected calibration
    /// program (direct connect).
    /// </summary>
    public interface IDirectConnectDDriveCalibrationMethodExecutor : IDDriveCalibrationMethodExecutor, IDirectConnectMethodExecutorBase
    {
    }
}
