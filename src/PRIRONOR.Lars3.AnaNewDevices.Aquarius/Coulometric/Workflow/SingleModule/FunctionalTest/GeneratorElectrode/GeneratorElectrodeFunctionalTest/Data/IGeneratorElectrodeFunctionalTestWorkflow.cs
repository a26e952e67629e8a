using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.Data
{
    /// <summary>
    /// The generator electrode functional test of the defined electrode.
    /// </summary>
    public interface IGeneratorElectrodeFunctionalTestWorkflow : IAquariusBaseWorkflow
    {
    }
}
