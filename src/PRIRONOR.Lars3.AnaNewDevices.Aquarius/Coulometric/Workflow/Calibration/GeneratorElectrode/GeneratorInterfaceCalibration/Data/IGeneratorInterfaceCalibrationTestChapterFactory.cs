using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data
{
    /// <summary>
    /// Builds the chapter of the generator interface calibration.
    /// </summary>
    public interface IGeneratorInterfaceCalibrationTestChapterFactory : IAquariusBaseTestChapterFactory
    {
    }
}
