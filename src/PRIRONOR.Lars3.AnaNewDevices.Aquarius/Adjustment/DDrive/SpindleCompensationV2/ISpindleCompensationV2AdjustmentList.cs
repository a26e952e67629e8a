using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensationV2
{
    /// <summary>
    /// The adjustment of the spindle compensation of a dDrive (firmware version 2 and later).
    /// </summary>
    public interface ISpindleCompensationV2AdjustmentList : ITestList
    {
    }
}
