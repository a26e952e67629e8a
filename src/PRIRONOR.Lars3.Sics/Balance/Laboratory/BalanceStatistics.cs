using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The counters of the laboratory balance (weighings, load, key presses, weight movements,
    /// operating hours ...), read and reset over SICS as the common balance statistics do.
    /// </summary>
    public class BalanceStatistics : Sics.Balance.BalanceStatistics, IBalanceStatistics
    {
        public BalanceStatistics(ISicsClient sicsClient)
            : base(sicsClient)
        {
        }
    }
}
