using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The condition of a balance at one moment: its mode, levelling, adjustments and weighing
    /// settings.
    /// </summary>
    public interface IBalanceCondition
    {
        BalanceMode BalanceMode { get; }

        InclinationState InclinationState { get; }

        /// <summary>
        /// Null when the balance did not report its adjustments with the condition.
        /// </summary>
        IAdjustmentInfo AdjustmentInfo { get; }

        WeighingSetting WeighingSetting { get; }
    }
}
