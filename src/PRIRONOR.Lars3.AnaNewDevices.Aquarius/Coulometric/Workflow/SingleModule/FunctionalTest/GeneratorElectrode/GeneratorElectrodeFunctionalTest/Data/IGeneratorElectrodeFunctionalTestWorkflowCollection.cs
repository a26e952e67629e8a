using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.Data
{
    /// <summary>
    /// The workflows of the generator electrode functional test, in their order.
    /// </summary>
    public interface IGeneratorElectrodeFunctionalTestWorkflowCollection : IAquariusBaseWorkflowCollection
    {
    }
}
