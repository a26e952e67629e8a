using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette
{
    /// <summary>
    /// The tests a burette functional test activity runs on each burette.
    /// </summary>
    public interface IBuretteTestBaseList : ITestList
    {
    }
}
