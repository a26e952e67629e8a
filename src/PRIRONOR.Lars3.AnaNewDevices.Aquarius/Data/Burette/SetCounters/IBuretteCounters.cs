using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters
{
    /// <summary>
    /// The counters of a burette, read and set on the device.
    /// </summary>
    public interface IBuretteCounters : IStatusAndStatisticsCounters
    {
    }
}
