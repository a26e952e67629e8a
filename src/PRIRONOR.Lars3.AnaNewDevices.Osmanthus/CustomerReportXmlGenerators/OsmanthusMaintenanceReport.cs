using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators
{
	/// <summary>
	/// Maintenance report of this device family: the sections of the certificate report (as-found
	/// and as-left tests, reference materials, summary) under the maintenance title, written as a
	/// maintenance report. The checklist sections come from the customer report itself.
	/// </summary>
	public class OsmanthusMaintenanceReport : OsmanthusCertificateReport
	{
		public OsmanthusMaintenanceReport(ICustomerReport customerReport, IActivityFactory activityFactory, string deviceName = "")
			: base(customerReport, deviceName)
		{
		}

		protected override string FrontPageTitle => OsmanthusText.MaintenanceReportFrontPageTitle;

		protected override XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport)
		{
			return new OsmanthusMaintenanceReportXmlGenerator(filename, inReport);
		}
	}

	/// <summary>
	/// Writes the maintenance report of this device family into its XML file.
	/// </summary>
	public class OsmanthusMaintenanceReportXmlGenerator : OsmanthusCertificateXmlGenerator
	{
		public OsmanthusMaintenanceReportXmlGenerator(string filename, ICustomerReport inReport)
			: base(filename, inReport, "UVVISMaintenanceReport")
		{
		}
	}
}
