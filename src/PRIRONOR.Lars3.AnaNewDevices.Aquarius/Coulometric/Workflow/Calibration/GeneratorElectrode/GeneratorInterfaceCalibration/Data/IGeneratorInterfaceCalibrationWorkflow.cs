using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data
{
    /// <summary>
    /// The generator interface calibration of the defined coulometer board.
    /// </summary>
    public interface IGeneratorInterfaceCalibrationWorkflow : IAquariusBaseWorkflow
    {
    }
}
