using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.ExternalCombined;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.ExternalCombined
{
    /// <summary>
    /// The combined ABA repeatability test of the mass comparator, as the base class runs it.
    /// </summary>
    public class ExternalRepeatabilityCombinedTestActivity : ExternalRepeatabilityCombinedBaseTestActivity
    {
        public ExternalRepeatabilityCombinedTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            IBalanceInfo balanceInfo, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, balanceInfo, core, weightProvider, testSpecificationProvider)
        {
        }
    }
}
