using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    /// <summary>
    /// The counters of a MarcoPolo balance (weighings, load, key presses, weight movements,
    /// operating hours ...) that MarcoPoloBalanceState reads, over SICS as the common balance
    /// statistics do. The Juno balances read more with their own statistics.
    /// </summary>
    public class BalanceStatistics : Sics.Balance.BalanceStatistics, IBalanceStatistics
    {
        public BalanceStatistics(ISicsClient sicsClient)
            : base(sicsClient)
        {
        }
    }
}
