/*
 * Chooses, once per initialization, how this family's internal repeatability test reads the
 * current weight. OnInitializeAsync runs the base initialization first, then asks the balance
 * whether a terminal is attached and stores the matching reader in a delegate field. The
 * overridden GetCurrentWeight only forwards to that delegate. With a terminal the sample comes
 * from GetCurrentSiuWeight on the family's own weight provider; without one it comes from
 * GetCurrentSiWeight called with 500 as its second argument.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.TigrisBalances.Test.Repeatability;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Repeatability.Internal
{
    public class InternalRepeatabilityTestActivity :
        PRIRONOR.Lars3.Balance.TigrisBalances.Test.Repeatability.Internal.InternalRepeatabilityTestActivity
    {
        private delegate Task<IWeightSample> GetCurrentWeightDelegate(CancellationToken cancellationToken);

        /// <summary>
        /// Assigned only in OnInitializeAsync, so GetCurrentWeight depends on initialization having
        /// run before it is called.
        /// </summary>
        private GetCurrentWeightDelegate _getCurrentWeight;

        public InternalRepeatabilityTestActivity(IRecordService recordService, IBalance balance,
            IBalanceInfo balanceInfo,
            IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights) :
            base(recordService, balance, balanceInfo, balanceModeManager, core, weightProvider, testSpecificationProvider,
                builtInWeights)
        {
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Balance is cast to this family's concrete balance type because HasTerminal is
            // reached only through it; a balance of any other type makes the cast throw.
            if (await ((global::PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Balance)Balance).HasTerminal(cancellationToken))
            {
                _getCurrentWeight = GetCurrentWeightWithTerminal;
            }
            else
            {
                _getCurrentWeight = GetCurrentWeightWithoutTerminal;
            }
        }

        protected override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await _getCurrentWeight(cancellationToken);
        }

        private async Task<IWeightSample> GetCurrentWeightWithTerminal(CancellationToken cancellationToken)
        {
            // WeightProvider is cast to the family's provider type, which is the only route to
            // GetCurrentSiuWeight here.
            return await ((global::PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.WeightProvider)WeightProvider).GetCurrentSiuWeight(cancellationToken);
        }

        private async Task<IWeightSample> GetCurrentWeightWithoutTerminal(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentSiWeight(cancellationToken, 500);
        }
    }
}
