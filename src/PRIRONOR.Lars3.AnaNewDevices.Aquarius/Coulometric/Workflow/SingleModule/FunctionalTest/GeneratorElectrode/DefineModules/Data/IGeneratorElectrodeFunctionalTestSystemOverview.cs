using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules.Data
{
    /// <summary>
    /// The generator electrodes and coulometer boards offered for the generator electrode functional test.
    /// </summary>
    public interface IGeneratorElectrodeFunctionalTestSystemOverview : ISystemBaseOverview
    {
    }
}
