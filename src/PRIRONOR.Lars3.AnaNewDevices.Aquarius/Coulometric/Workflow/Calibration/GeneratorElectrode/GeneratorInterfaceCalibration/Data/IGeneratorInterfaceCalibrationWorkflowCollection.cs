using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data
{
    /// <summary>
    /// The workflows of the generator interface calibration, in their order.
    /// </summary>
    public interface IGeneratorInterfaceCalibrationWorkflowCollection : IAquariusBaseWorkflowCollection
    {
    }
}
