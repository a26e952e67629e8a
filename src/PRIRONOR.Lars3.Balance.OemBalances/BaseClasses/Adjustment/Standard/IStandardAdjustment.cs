using PRIRONOR.Lars3.Balance.BaseClasses.Standard;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard
{
    /// <summary>
    /// The standard adjustment of an OEM balance with the given reference weight; State follows its
    /// steps while Execute runs.
    /// </summary>
    public interface IStandardAdjustment : IStandardAdjustmentBase
    {
    }
}
