namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data
{
    /// <summary>
    /// The counters and statistics of the titrator and its modules as the home activity shows them.
    /// </summary>
    public interface IStatusAndStatistics : IStatusAndStatisticsBase
    {
    }
}
