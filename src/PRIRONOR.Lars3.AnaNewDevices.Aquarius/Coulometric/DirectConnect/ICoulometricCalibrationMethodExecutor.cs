using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.DirectConnect
{
    /// <summary>
    /// Runs the generator interface calibration a calibration program orders over direct connect.
    /// </summary>
    public interface ICoulometricCalibrationMethodExecutor : IGeneratorInterfaceCalibrationMethodExecutor, IDirectConnectMethodExecutorBase
    {
    }
}
