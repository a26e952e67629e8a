using PRIRONOR.Lars3.Balance.BaseClasses.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard
{
    /// <summary>
    /// The standard adjustment activity of the OEM balances: that of every balance, with the OEM
    /// specification provider, whose specifications fall back to the weights the balance reports.
    /// </summary>
    public abstract class OemStandardAdjustmentBaseActivity : StandardAdjustmentBaseActivity
    {
        protected new readonly ITestSpecificationProvider _testSpecificationProvider;

        protected OemStandardAdjustmentBaseActivity(IBalance balance,
            IBalanceModeManager balanceModeManager,
            IStandardAdjustmentBase adjustment,
            ITestSpecificationProvider testSpecificationProvider,
            IRecordService recordService,
            IBuiltInWeights builtInWeights,
            ICore core)
            : base(balance, balanceModeManager, adjustment, testSpecificationProvider, recordService, builtInWeights, core)
        {
            _testSpecificationProvider = testSpecificationProvider;
        }
    }
}
