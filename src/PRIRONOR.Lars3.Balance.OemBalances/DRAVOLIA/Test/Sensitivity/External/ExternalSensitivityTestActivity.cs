/*
 * External sensitivity test activity for DRAVOLIA balances. It adds no behavior and passes the
 * record service, balance, mode manager, core, weight provider and specification provider straight
 * to the shared sensitivity test base.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.Test.Sensitivity.External
{
    public class ExternalSensitivityTestActivity : SensitivityTestBaseActivity
    {
        public ExternalSensitivityTestActivity(IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
        }
    }
}
