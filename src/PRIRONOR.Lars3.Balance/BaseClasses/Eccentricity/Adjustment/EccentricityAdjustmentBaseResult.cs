using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment
{
    /// <summary>
    /// The measurements of the eccentricity adjustment and its verdict.
    /// </summary>
    public class EccentricityAdjustmentBaseResult : EccentricityBaseResult<EccentricityBaseMeasurement>
    {
        /// <summary>
        /// Adds the measurement of the given position (1 is the centre reference).
        /// </summary>
        public void SetNewMeasurement(Weight testWeight, int position)
        {
            AddMeasurement(new EccentricityBaseMeasurement(position) { MeasurementWeight = testWeight });
        }
    }
}
