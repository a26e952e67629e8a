using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive
{
    /// <summary>
    /// The tests a dDrive functional test activity runs on each dDrive.
    /// </summary>
    public interface IDDriveTestBaseList : ITestList
    {
    }
}
