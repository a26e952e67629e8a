using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface
{
    /// <summary>
    /// The calibration of the generator interface (coulometer board).
    /// </summary>
    public interface IGeneratorInterfaceCalibrationList : ITestList
    {
    }
}
