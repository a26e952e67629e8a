using PRIRONOR.Lars3.Balance.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.InternalWeightTest;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.InternalWeightTest
{
    /// <summary>
    /// The internal weight test with the fallback of the base class: on an approved model that is in
    /// user mode the balance's own internal standard adjustment replaces the weight test.
    /// </summary>
    public class InternalWeightTestWithFallbackActivity : InternalWeightBaseTestActivity
    {
        public InternalWeightTestWithFallbackActivity(IBuiltInWeights builtInWeights, IRecordService recordService, IBalance balance, ICore core,
            IBalanceModeManager balanceModeManager, IInternalStandardAdjustment internalStandardAdjustment)
            : base(builtInWeights, recordService, balance, core, balanceModeManager, internalStandardAdjustment)
        {
        }
    }
}
