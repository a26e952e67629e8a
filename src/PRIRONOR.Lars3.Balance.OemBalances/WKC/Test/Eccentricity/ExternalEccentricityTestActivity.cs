/*
 * Eccentricity test activity for external weights that takes each reading from the injected weight
 * provider, so how a sample is obtained depends entirely on which IWeightProvider is supplied.
 */
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.WKC.Test.Eccentricity
{
    public class ExternalEccentricityTestActivity : EccentricityBaseTestActivity
    {
        public ExternalEccentricityTestActivity(
            [NotNull] IRecordService recordService,
            [NotNull] IBalance balance,
            [NotNull] ICore core,
            [NotNull] IBalanceModeManager balanceModeManager,
            [NotNull] IWeightProvider weightProvider,
            [NotNull] ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, core, balanceModeManager, weightProvider, testSpecificationProvider)
        {
        }

        /// <summary>
        /// Replaces the base reading hook by forwarding to WeightProvider with the same token;
        /// exceptions and cancellation propagate unchanged.
        /// </summary>
        protected override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }
    }
}
