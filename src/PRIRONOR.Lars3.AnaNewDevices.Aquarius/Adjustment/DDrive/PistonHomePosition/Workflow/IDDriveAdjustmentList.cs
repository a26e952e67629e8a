using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonHomePosition.Workflow
{
    /// <summary>
    /// The adjustment of the piston home position of a dDrive.
    /// </summary>
    public interface IDDriveAdjustmentList : ITestList
    {
    }
}
