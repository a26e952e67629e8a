using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensation.Workflow
{
    /// <summary>
    /// The adjustment value of the spindle compensation of a dDrive, a device property of each dDrive.
    /// </summary>
    public interface ISpindleCompensationAdjustmentProperties : IDeviceProperties
    {
    }
}
