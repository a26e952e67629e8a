/*
 * View model for the maintenance report activity that inherits all certificate report view model
 * behaviour; its constructor accepts only a maintenance activity and hands it to the base.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Maintenance.MaintenanceReport.AnaNewDevicesMaintenanceReport
{
	public class AnaNewDevicesMaintenanceReportBaseActivityViewModel : AnaNewDevicesCertificateReportBaseActivityViewModel
	{
		public AnaNewDevicesMaintenanceReportBaseActivityViewModel(AnaNewDevicesMaintenanceReportBaseActivity activity)
			: base(activity)
		{
		}
	}
}
