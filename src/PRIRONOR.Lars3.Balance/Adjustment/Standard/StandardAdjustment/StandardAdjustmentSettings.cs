using PRIRONOR.Lars3.Balance.BaseClasses.Standard;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment
{
    /// <summary>
    /// The settings of the standard adjustment: those of every standard adjustment.
    /// </summary>
    public class StandardAdjustmentSettings : StandardAdjustmentBaseSettings, IStandardAdjustmentSettings
    {
    }
}
