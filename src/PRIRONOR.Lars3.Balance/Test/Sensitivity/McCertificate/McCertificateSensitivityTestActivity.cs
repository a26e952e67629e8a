using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Sensitivity.McCertificate
{
    /// <summary>
    /// The sensitivity test of the mass comparator certificate; it writes its section into the certificate report.
    /// </summary>
    public class McCertificateSensitivityTestActivity : McSensitivityBaseTestActivity
    {
        public McCertificateSensitivityTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, IBalanceModeManager balanceModeManager,
            ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider,
            ICustomerReportFileHandler customerReportFileHandler)
            : base(recordService, balance, balanceInfo, balanceModeManager, core, weightProvider, testSpecificationProvider, customerReportFileHandler)
        {
        }
    }
}
