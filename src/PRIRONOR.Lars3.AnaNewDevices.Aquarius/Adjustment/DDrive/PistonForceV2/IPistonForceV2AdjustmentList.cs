using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForceV2
{
    /// <summary>
    /// The piston force adjustment of a dDrive (firmware V2 and later).
    /// </summary>
    public interface IPistonForceV2AdjustmentList : ITestList
    {
    }
}
