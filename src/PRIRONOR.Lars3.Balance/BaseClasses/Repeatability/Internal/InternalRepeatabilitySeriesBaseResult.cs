using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// The weighings of one series of the internal repeatability series test.
    /// </summary>
    public class InternalRepeatabilitySeriesBaseResult : InternalRepeatabilityBaseTestResult
    {
        public InternalRepeatabilitySeriesBaseResult(int seriesNumber, Unit measurementUnit)
        {
            SeriesNumber = seriesNumber;
            MeasurementUnit = measurementUnit;
        }

        /// <summary>
        /// 1 for the first series.
        /// </summary>
        public int SeriesNumber { get; }
    }
}
