using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Eccentricity.McCertificate
{
    /// <summary>
    /// The eccentricity test of the mass comparator certificate; it writes its section into the certificate report.
    /// </summary>
    public class McCertificateEccentricityTestActivity : McEccentricityBaseTestActivity
    {
        public McCertificateEccentricityTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, ICore core,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider,
            ICustomerReportFileHandler customerReportFileHandler)
            : base(recordService, balance, balanceInfo, core, balanceModeManager, weightProvider, testSpecificationProvider, customerReportFileHandler)
        {
        }
    }
}
