using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport
{
    /// <summary>
    /// Interaction logic for the maintenance report
    /// </summary>
    public partial class MaintenanceReportActivityView : UserControl
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceReportActivityView"/> class.
        /// </summary>
        public MaintenanceReportActivityView()
        {
            // Loads the markup for the report view.
            InitializeComponent();
        }
        #endregion constructor
    }
}
