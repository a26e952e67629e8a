using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    /// <summary>
    /// Weight provider of the industry balances: besides the weight it keeps the tare weight of
    /// the last SXI reply.
    /// </summary>
    public interface IIndustryBalancesWeightProvider : IWeightProvider
    {
        /// <summary>
        /// The tare weight of the last parsed SXI reply; null until one has been parsed.
        /// </summary>
        IWeightSample GetCurrentTareWeight();
    }
}
