using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Sensitivity
{
    /// <summary>
    /// The sensitivity test with the operator's reference weight, as the base class runs it.
    /// </summary>
    public class ExternalSensitivityTestActivity : SensitivityTestBaseActivity
    {
        public ExternalSensitivityTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
        }

        public ExternalSensitivityTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICustomerReportFileHandler customerReportFileHandler)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider, customerReportFileHandler)
        {
        }
    }
}
