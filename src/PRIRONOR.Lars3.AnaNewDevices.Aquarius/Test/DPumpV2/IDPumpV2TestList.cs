using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2
{
    /// <summary>
    /// The dPump tests of firmware V2 and later.
    /// </summary>
    public interface IDPumpV2TestList : ITestList
    {
    }
}
