using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Eccentricity
{
    /// <summary>
    /// The eccentricity test with the operator's test weight, as the base class runs it.
    /// </summary>
    public class ExternalEccentricityTestActivity : EccentricityBaseTestActivity
    {
        public ExternalEccentricityTestActivity(IRecordService recordService, IBalance balance, ICore core,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, core, balanceModeManager, weightProvider, testSpecificationProvider)
        {
        }
    }
}
