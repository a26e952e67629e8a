using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity.Data
{
    /// <summary>
    /// The counters of a coulometer board, read and set on the device.
    /// </summary>
    public interface ICoulometerBoardCounters : IStatusAndStatisticsCounters
    {
    }
}
