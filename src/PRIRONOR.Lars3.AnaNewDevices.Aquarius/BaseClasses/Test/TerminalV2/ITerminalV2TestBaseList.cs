using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2
{
    /// <summary>
    /// The tests a terminal test activity (firmware V2) runs on the terminal.
    /// </summary>
    public interface ITerminalV2TestBaseList : ITestList
    {
    }
}
