/*
 * HE external eccentricity test activity with no behaviour of its own. Its constructor passes all
 * six services to the shared eccentricity test base.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Eccentricity
{
    public class ExternalEccentricityTestActivity : EccentricityBaseTestActivity
    {
        public ExternalEccentricityTestActivity(IRecordService recordService, IBalance balance, ICore core, IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
        : base (recordService, balance, core, balanceModeManager, weightProvider, testSpecificationProvider)
        {
        }
    }
}
