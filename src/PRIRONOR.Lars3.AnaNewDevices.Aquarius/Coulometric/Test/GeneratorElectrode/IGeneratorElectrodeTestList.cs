using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode
{
    /// <summary>
    /// The generator electrode tests run inside the functional test workflow.
    /// </summary>
    public interface IGeneratorElectrodeTestList : ITestList
    {
    }
}
