using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Eccentricity
{
    /// <summary>
    /// The measurements of the eccentricity adjustment activity and its verdict.
    /// </summary>
    public class EccentricityAdjustmentResult : EccentricityAdjustmentBaseResult
    {
    }
}
