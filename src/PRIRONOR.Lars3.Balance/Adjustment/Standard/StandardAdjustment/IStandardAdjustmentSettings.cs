using PRIRONOR.Lars3.Balance.BaseClasses.Standard;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment
{
    /// <summary>
    /// The settings of the standard adjustment the user confirms before it runs.
    /// </summary>
    public interface IStandardAdjustmentSettings : IStandardAdjustmentBaseSettings
    {
    }
}
