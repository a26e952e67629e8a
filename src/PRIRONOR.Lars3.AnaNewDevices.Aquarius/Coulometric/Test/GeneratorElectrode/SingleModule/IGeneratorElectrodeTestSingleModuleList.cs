using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule
{
    /// <summary>
    /// The generator electrode tests of the single module test activity.
    /// </summary>
    public interface IGeneratorElectrodeTestSingleModuleList : ITestList
    {
    }
}
