using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Adjustment.Linearity
{
    /// <summary>
    /// The linearity adjustment of the adjustment chapters, as the base class runs it; where a
    /// balance has none registered, the general linearity adjustment is used.
    /// </summary>
    public class LinearityAdjustmentActivity : LinearityBaseAdjustmentActivity
    {
        public LinearityAdjustmentActivity(ILinearityAdjustment adjustment, ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights,
            ICore core, IBalanceModeManager balanceModeManager, IRecordService recordService, IBalance balance, IEventNotifier eventNotifier)
            : base(adjustment, testSpecificationProvider, builtInWeights, core, balanceModeManager, recordService, balance, eventNotifier)
        {
        }
    }
}
