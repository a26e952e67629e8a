using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SetCounters
{
    /// <summary>
    /// The counters of a dDrive, read and set on the device.
    /// </summary>
    public interface IDDriveCounters : IStatusAndStatisticsCounters
    {
    }
}
