using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DPump.SetCounters
{
    /// <summary>
    /// The counters of a dPump, read and set on the device.
    /// </summary>
    public interface IDPumpCounters : IStatusAndStatisticsCounters
    {
    }
}
