/*
 * Customises how current weights are read for this series. The parameterless read delegates to the
 * base GetCurrentSiWeight with 500 ms; the timeout overload issues SI through a WeightCommand with
 * the caller's timeout. GetCurrentSiuWeight exposes the base implementation, which both overrides
 * replace.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt
{
    public class WeightProvider : Sics.Balance.WeightProvider
    {
        private ISicsClient _sicsClient;

        public WeightProvider(ISicsClient sicsClient) : base(sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public override async Task<IWeightSample> GetCurrentWeight(System.Threading.CancellationToken cancellationToken)
        {
            // Calls GetCurrentSiWeight, not the timeout overload below, so that override is not
            // used here.
            return await GetCurrentSiWeight(cancellationToken, 500);
        }

        public override Task<IWeightSample> GetCurrentWeight(System.Threading.CancellationToken cancellationToken, int timeout)
        {
            return new WeightCommand(_sicsClient, "SI", new[] { "S", "I4" }) { TimeoutMs = timeout }.ReadWeight(cancellationToken);
        }

        public async Task<IWeightSample> GetCurrentSiuWeight(System.Threading.CancellationToken cancellationToken)
        {
            // base.GetCurrentWeight bypasses both overrides and runs the inherited read.
            return await base.GetCurrentWeight(cancellationToken);
        }
    }
}
