using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;
using BaseCreateReportActivity = PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport.CreateReportActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.CreateReport
{
    /// <summary>
    /// Creates the maintenance report at the end of the maintenance workflow.
    /// </summary>
    public class CreateReportActivity : BaseCreateReportActivity
    {
        public CreateReportActivity(IAquariusCustomerReportFileHandler customerReportFileHandler, CertificateSettings certificateSettings)
            : base(customerReportFileHandler, certificateSettings)
        {
        }
    }
}
