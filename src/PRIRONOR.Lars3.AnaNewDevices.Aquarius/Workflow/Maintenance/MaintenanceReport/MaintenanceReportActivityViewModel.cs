using System.Windows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport
{
    /// <summary>
    /// The <see cref="MaintenanceReportActivityViewModel"/>.
    /// </summary>
    public class MaintenanceReportActivityViewModel : AnaNewDevicesCertificateReportBaseActivityViewModel
    {
        /// <summary>
        /// Creates a new instance of type <see cref="MaintenanceReportActivityViewModel"/>
        /// </summary>
        /// <param name="activity">The current Activity--typed to the interface type through inheritance.</param>
        public MaintenanceReportActivityViewModel(MaintenanceReportActivity activity )
            : base( activity )
        {}
    }
}
