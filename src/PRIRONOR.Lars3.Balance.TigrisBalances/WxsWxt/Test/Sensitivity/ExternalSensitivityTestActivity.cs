/*
 * Gives the external sensitivity test a weight source that depends on whether the balance has a
 * terminal. After the base initialization, OnInitializeAsync queries the concrete balance once and
 * binds either the terminal reader or the plain reader to a private delegate. GetCurrentWeight
 * then calls through that delegate on every reading. The terminal path casts the provider to the
 * family type for GetCurrentSiuWeight, and the other path calls GetCurrentSiWeight with 500 as its
 * second argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Sensitivity
{
    public class ExternalSensitivityTestActivity : PRIRONOR.Lars3.Balance.Test.Sensitivity.ExternalSensitivityTestActivity
    {
        private delegate Task<IWeightSample> GetCurrentWeightDelegate(CancellationToken cancellationToken);

        /// <summary>
        /// Left null until OnInitializeAsync runs, and GetCurrentWeight calls it without a check.
        /// </summary>
        private GetCurrentWeightDelegate _getCurrentWeight;

        public ExternalSensitivityTestActivity(IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // The cast to this family's balance type is needed for HasTerminal and throws for any
            // other balance type.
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
            return await ((global::PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.WeightProvider)WeightProvider).GetCurrentSiuWeight(cancellationToken);
        }

        private async Task<IWeightSample> GetCurrentWeightWithoutTerminal(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentSiWeight(cancellationToken, 500);
        }
    }
}
