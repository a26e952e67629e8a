using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.External
{
    /// <summary>
    /// The ABA repeatability test of the mass comparator with the operator's reference and test
    /// weights, as the base class runs it.
    /// </summary>
    public class ExternalRepeatabilityAbaTestActivity : ExternalRepeatabilityAbaBaseTestActivity
    {
        public ExternalRepeatabilityAbaTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            IBalanceInfo balanceInfo, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, balanceInfo, core, weightProvider, testSpecificationProvider)
        {
        }
    }
}
