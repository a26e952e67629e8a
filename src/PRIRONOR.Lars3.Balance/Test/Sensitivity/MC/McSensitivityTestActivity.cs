using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Sensitivity.MC
{
    /// <summary>
    /// The sensitivity test of the mass comparator, as the base class runs it.
    /// </summary>
    public class McSensitivityTestActivity : McSensitivityBaseTestActivity
    {
        public McSensitivityTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, IBalanceModeManager balanceModeManager,
            ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceInfo, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
        }
    }
}
