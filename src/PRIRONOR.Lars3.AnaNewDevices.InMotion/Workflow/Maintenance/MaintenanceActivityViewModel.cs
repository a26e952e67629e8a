using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    /// <summary>
    /// The <see cref="MaintenanceActivityViewModel"/>: the dashboard of the preventive maintenance.
    /// </summary>
    public class MaintenanceActivityViewModel : CertificateReportBaseActivityViewModel
    {
        /// <summary>
        /// Creates a new instance of type <see cref="MaintenanceActivityViewModel"/>
        /// </summary>
        /// <param name="activity">The dashboard of the preventive maintenance.</param>
        public MaintenanceActivityViewModel(MaintenanceActivity activity)
            : base(activity)
        {}
    }
}
