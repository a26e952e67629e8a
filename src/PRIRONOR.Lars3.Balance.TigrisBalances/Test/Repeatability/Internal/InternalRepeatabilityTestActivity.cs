using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Test.Repeatability.Internal
{
    /// <summary>
    /// Repeatability test with the built-in weights of this balance family; the test runs as the
    /// base test does.
    /// </summary>
    public class InternalRepeatabilityTestActivity : InternalRepeatabilityBaseTestActivity
    {
        public InternalRepeatabilityTestActivity(IRecordService recordService, IBalance balance,
            IBalanceInfo balanceInfo,
            IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights) :
            base(recordService, balance, balanceInfo, balanceModeManager, core, weightProvider, testSpecificationProvider,
                builtInWeights)
        {
        }
    }
}
