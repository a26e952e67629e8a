/*
 * Code-behind for the maintenance report view; the constructor only loads the XAML-defined layout.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Maintenance.MaintenanceReport.AnaNewDevicesMaintenanceReport
{
	public partial class AnaNewDevicesMaintenanceReportBaseActivityView : ActivityView
	{
		public AnaNewDevicesMaintenanceReportBaseActivityView()
		{
			InitializeComponent();
		}
	}
}
