using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.Data
{
    /// <summary>
    /// Builds the chapter of the generator electrode functional test.
    /// </summary>
    public interface IGeneratorElectrodeTestChapterFactory : IAquariusBaseTestChapterFactory
    {
    }
}
