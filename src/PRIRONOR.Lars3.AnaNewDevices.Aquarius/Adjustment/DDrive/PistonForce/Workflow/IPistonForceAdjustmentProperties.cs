using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForce.Workflow
{
    /// <summary>
    /// The adjustment value of the piston force of a dDrive, a device property of each dDrive.
    /// </summary>
    public interface IPistonForceAdjustmentProperties : IDeviceProperties
    {
    }
}
