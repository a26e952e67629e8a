using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow
{
    /// <summary>
    /// The dDrive tests run inside the functional test workflow (firmware before V2).
    /// </summary>
    public interface IDDriveWorkflowTestList : IDDriveTestBaseList
    {
    }
}
