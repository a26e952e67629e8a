using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Eccentricity.MC
{
    /// <summary>
    /// The eccentricity test of the mass comparator, as the base class runs it.
    /// </summary>
    public class McEccentricityTestActivity : McEccentricityBaseTestActivity
    {
        public McEccentricityTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, ICore core,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceInfo, core, balanceModeManager, weightProvider, testSpecificationProvider)
        {
        }
    }
}
