/*
 * Report-creation step for maintenance that reads the next service date before the base class
 * creates the customer report entry. It parses the current customer report from the file handler
 * as an Aquarius maintenance report. It then copies the first value of the next service date
 * section into Settings.NextServiceDate. The same handler is passed to the base class and kept
 * here for this lookup.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.WorkflowBase.Report.CreateCertificate;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport
{
    public abstract class CreateReportActivity : CreateReportBaseActivity
    {
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        public CreateReportActivity(ICustomerReportFileHandler customerReportFileHandler,
            CertificateSettings certificateSettings) : base(customerReportFileHandler, certificateSettings)
        {
            _customerReportFileHandler = customerReportFileHandler;
        }

        protected override void PerformAdditionalTaskBeforeCreatingCustomerReportEntry()
        {
            UpdateNextServiceDate();
        }

        private void UpdateNextServiceDate()
        {
            // Only the next service date section is read, so the report needs no device name.
            var maintenanceReport = new AquariusMaintenanceReport(_customerReportFileHandler.GetActCustomerReport(), string.Empty);

            var nextServiceDate = maintenanceReport.GetNextServiceDateSection();
            // With no children, Settings.NextServiceDate keeps its previous value, and only the
            // first child is read even when the section holds more.
            if (nextServiceDate.getNoOfChildren() > 0)
            {
                Settings.NextServiceDate = nextServiceDate.getChild(0).getValue();
            }
        }
    }
}
