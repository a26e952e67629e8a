using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Adjustment.GeneratorInterface
{
    /// <summary>
    /// The adjustment of the generator interface (coulometer board).
    /// </summary>
    public interface IGeneratorInterfaceAdjustmentList : ITestList
    {
    }
}
