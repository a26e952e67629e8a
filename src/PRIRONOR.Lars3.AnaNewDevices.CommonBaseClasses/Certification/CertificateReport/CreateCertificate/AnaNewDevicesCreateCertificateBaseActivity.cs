using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.Report.CreateCertificate;
using Text = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate
{
    /// <summary>
    /// Last step of the certificate and maintenance reports of the analytical devices: it adds the
    /// entries of the technician (<see cref="Settings"/>) to the customer report and then creates the
    /// report.
    /// </summary>
    public abstract class AnaNewDevicesCreateCertificateBaseActivity : CreateRecordBaseActivity
    {
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        /// <summary>
        /// Gets the entries of the technician.
        /// </summary>
        public CertificateSettings Settings { get; }

        /// <inheritdoc />
        public override bool HasUnsavedData => Settings.HasModifications;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnaNewDevicesCreateCertificateBaseActivity"/> class.
        /// </summary>
        /// <param name="customerReportFileHandler">The handler of the customer report.</param>
        /// <param name="certificateSettings">The entries of the technician; they start from their defaults.</param>
        /// <exception cref="ArgumentNullException">An argument is null.</exception>
        protected AnaNewDevicesCreateCertificateBaseActivity(ICustomerReportFileHandler customerReportFileHandler, CertificateSettings certificateSettings)
            : base(customerReportFileHandler)
        {
            if (customerReportFileHandler == null)
                throw new ArgumentNullException(nameof(customerReportFileHandler));
            if (certificateSettings == null)
                throw new ArgumentNullException(nameof(certificateSettings));

            _customerReportFileHandler = customerReportFileHandler;
            Settings = certificateSettings;
            // Entries from an earlier report do not carry over.
            Settings.Reset();
        }

        /// <summary>
        /// Before the report is created, the entries are added to the customer report.
        /// </summary>
        public override async Task ProceedAsync()
        {
            if (State == CreateRecordState.WaitForCreating)
            {
                PerformAdditionalTaskBeforeCreatingCustomerReportEntry();
                CreateCustomerReportEntry();
            }
            await base.ProceedAsync();
        }

        /// <summary>
        /// Device specific work before the entries are added (e.g. taking the next service date from
        /// the report). Nothing by default.
        /// </summary>
        protected virtual void PerformAdditionalTaskBeforeCreatingCustomerReportEntry()
        {
        }

        private void CreateCustomerReportEntry()
        {
            var section = new Section("CertificateData", "AdditionalCertificateData");
            ICustomerReportItem nextServiceDate = new Text(
                Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.NextServiceDate),
                string.Empty,
                Settings.NextServiceDate);
            section.addChild(ref nextServiceDate);
            ICustomerReportItem remarks = new Text(
                Enum.GetName(typeof(AdditionalCertificateData), AdditionalCertificateData.Remarks),
                string.Empty,
                Settings.Remarks == string.Empty ? WorkflowBaseText.NAbig : Settings.Remarks);
            section.addChild(ref remarks);
            _customerReportFileHandler.AddDataToFile(section);
        }
    }
}
