/*
 * Creates the customer report for an Aquarius workflow on top of the common certificate activity.
 * Before the report entry is created, it copies the next service date from the current customer
 * report into the certificate settings.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.WorkflowBase.Report;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using Prism;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport
{
    public abstract class CreateReportBaseActivity : AnaNewDevicesCreateCertificateBaseActivity
    {
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        public override string Name
        {
            get
            {
                return AquariusText.ReportCreationTitle;
            }
        }

        public CreateReportBaseActivity(
            ICustomerReportFileHandler customerReportFileHandler,
            CertificateSettings certificateSettings)
            : base(customerReportFileHandler, certificateSettings)
        {
            this._customerReportFileHandler = customerReportFileHandler;
        }

        protected override void PerformAdditionalTaskBeforeCreatingCustomerReportEntry()
        {
            this.UpdateNextServiceDate();
        }

        private void UpdateNextServiceDate()
        {
            // The section is read from the report the file handler returns at this moment, so it
            // reflects whatever that report holds when the hook runs.
            ICustomerReportItem serviceDueDate = new AquariusFunctionalTestsReport(this._customerReportFileHandler.GetActCustomerReport(), "").GetNextServiceDateSection();

            // If there is no child, the settings keep their previous NextServiceDate; otherwise
            // only child 0 is used, so a section with two children contributes just the first
            // value.
            if (serviceDueDate.getNoOfChildren() > 0)
            {
                this.Settings.NextServiceDate = serviceDueDate.getChild(0).getValue();
            }
        }
    }
}
