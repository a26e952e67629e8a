using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment
{
    /// <summary>
    /// The settings of the eccentricity adjustment: those of every eccentricity run.
    /// </summary>
    public class EccentricityAdjustmentBaseSettings : EccentricityBaseSettings
    {
    }
}
