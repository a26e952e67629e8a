/*
 * Builds the final Osmanthus customer report for the requested type. For a certificate or
 * maintenance report, it creates the matching report object from the current customer report and
 * the connected device's model name. It then adds the signature file and device information,
 * writes the report to the finalized report path, exports it and deletes the report's file. Only
 * the certificate path also stores the finalized report through the store manager, before the
 * delete. Any other report type does nothing.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Certification.CertificateReport.DataManager;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportFileHandler
{
	public class CustomerReportFileHandler : CustomerReportBaseFileHandler
	{
		#region Private variables
		/// <summary>
		/// Used only for certificate reports, to keep the finalized report.
		/// </summary>
		private readonly IOsmanthusCertificateReportStoreManager _storeManager;
		/// <summary>
		/// Passed only to the maintenance report generator.
		/// </summary>
		private readonly IActivityFactory _activityFactory;
		private readonly ICore _core;
		#endregion
		#region Constructor
		public CustomerReportFileHandler(ICore core, IArmService armService,IOsmanthusCertificateReportStoreManager storeManager, IActivityFactory activityFactory)
			: base(core, armService)
		{
			_core = core;
			_storeManager = storeManager;
			_activityFactory = activityFactory;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Create Temp Xml Report Asynchronously
		/// </summary>
		/// <param name="typeOfReport">TypeOfReport</param>
		public override async Task CreateDefReportXmlAsync(TypeOfReport typeOfReport)
		{
			// Null-conditional access gives a null model name when there is no connection or no
			// device identification, and that null is passed on to the report.
			var modelName = _core.Connection?.DeviceIdentification?.ModelName;
			switch (typeOfReport)
			{
				case TypeOfReport.CertificateReport:
					var report = new OsmanthusCertificateReport(GetActCustomerReport(),modelName);
					report.UpdateSignatureFile(await GetSignatureFile());
					report.UpdateDeviceInformation(await GetDeviceInformation());
					report.GenerateReport(GetFinalizedReportPath());
					await ExportReportAsync();
					// Runs after the export and before DeleteFile, and reads the same finalized
					// report path that GenerateReport wrote to.
					_storeManager.StoreCertificateReport(GetFinalizedReportPath());
					DeleteFile(TypeOfReport.CertificateReport);
					break;
				case TypeOfReport.Maintenance:
					var report1 = new OsmanthusMaintenanceReport(GetActCustomerReport(), _activityFactory,modelName);
					report1.UpdateSignatureFile(await GetSignatureFile());
					report1.UpdateDeviceInformation(await GetDeviceInformation());
					report1.GenerateReport(GetFinalizedReportPath());
					await ExportReportAsync();
					DeleteFile(TypeOfReport.Maintenance);
					break;
			}
		}
		#endregion
    }
}
