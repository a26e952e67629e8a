/*
 * Provides the maintenance report activity as an abstract subclass of the certificate report
 * activity, whose behaviour it reuses unchanged; concrete maintenance activities derive from it.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Maintenance.MaintenanceReport.AnaNewDevicesMaintenanceReport
{
	public abstract class AnaNewDevicesMaintenanceReportBaseActivity : AnaNewDevicesCertificateReportBaseActivity
	{
		/// <summary>
		/// Forwards all five dependencies to the base constructor as given, so the executable, core
		/// and services are held by the base class.
		/// </summary>
		public AnaNewDevicesMaintenanceReportBaseActivity(ReportBaseExecutable maintenanceExecutable, ICore core, IDsmService dsmService, IArmService armService, IDeviceCommunication deviceCommunication)
			: base(maintenanceExecutable, core, dsmService, armService, deviceCommunication)
		{
		}
	}
}
