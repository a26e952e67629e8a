using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// The state a balance reports before a test: its mode, levelling, adjustment states (where
    /// read) and weighing settings.
    /// </summary>
    public class BalanceCondition : IBalanceCondition
    {
        public BalanceCondition(BalanceMode balanceMode, InclinationState inclinationState, IAdjustmentInfo adjustmentInfo, WeighingSetting weighingSetting)
        {
            BalanceMode = balanceMode;
            InclinationState = inclinationState;
            AdjustmentInfo = adjustmentInfo;
            WeighingSetting = weighingSetting;
        }

        public BalanceMode BalanceMode { get; }

        public InclinationState InclinationState { get; }

        /// <summary>
        /// Null when the adjustment states were not read with the condition.
        /// </summary>
        public IAdjustmentInfo AdjustmentInfo { get; }

        public WeighingSetting WeighingSetting { get; }
    }
}
