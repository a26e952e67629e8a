using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;
using BaseCreateReportActivity = PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport.CreateReportActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.CreateReport
{
   /// <summary>
   /// id: VisualInspectionWorkflow.CreateReport.CreateReportActivity
   /// </summary>
   public class CreateReportActivity : BaseCreateReportActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CreateReportActivity(IAquariusSingleModuleCustomerReportFileHandler customerReportFileHandler, CertificateSettings certificateSettings) : base(customerReportFileHandler, certificateSettings)
        {
        }
    }
}
