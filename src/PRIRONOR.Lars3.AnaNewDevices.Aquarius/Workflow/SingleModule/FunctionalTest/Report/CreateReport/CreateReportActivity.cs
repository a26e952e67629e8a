using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.CreateReport
{
    /// <summary>
    /// Creates the single-module functional tests report at the end of its workflow.
    /// </summary>
    public class CreateReportActivity : CreateReportBaseActivity
    {
        public CreateReportActivity(IAquariusSingleModuleCustomerReportFileHandler customerReportFileHandler, CertificateSettings certificateSettings)
            : base(customerReportFileHandler, certificateSettings)
        {
        }
    }
}
