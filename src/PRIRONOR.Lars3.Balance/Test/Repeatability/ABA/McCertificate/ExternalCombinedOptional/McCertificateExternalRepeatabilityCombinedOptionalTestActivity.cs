using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.ExternalCombined;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.McCertificate.ExternalCombinedOptional
{
    /// <summary>
    /// The optional combined ABA repeatability test of the mass comparator certificate; it writes its section into the certificate report.
    /// </summary>
    public class McCertificateExternalRepeatabilityCombinedOptionalTestActivity : ExternalRepeatabilityCombinedBaseTestActivity
    {
        public McCertificateExternalRepeatabilityCombinedOptionalTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            IBalanceInfo balanceInfo, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider,
            ICustomerReportFileHandler customerReportFileHandler)
            : base(recordService, balance, balanceModeManager, balanceInfo, core, weightProvider, testSpecificationProvider, customerReportFileHandler, false)
        {
        }
    }
}
