using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators
{
	/// <summary>
	/// Writes the certificate report of this device family into its XML file.
	/// </summary>
	public class OsmanthusCertificateXmlGenerator : CertificateBaseXmlGenerator
	{
		public OsmanthusCertificateXmlGenerator(string filename, ICustomerReport inReport)
			: this(filename, inReport, "UVVISCertificate")
		{
		}

		/// <summary>
		/// The report type names the schema and the ReportType of the report's root element.
		/// </summary>
		protected OsmanthusCertificateXmlGenerator(string filename, ICustomerReport inReport, string reportType)
			: base(filename, inReport, new OsmanthusCertificateXmlSerializer())
		{
			ReportType = reportType;
		}

		protected string ReportType { get; }

		protected override void insertReportPrologue()
		{
			m_StreamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			m_StreamWriter.WriteLine("<Report xsi:noNamespaceSchemaLocation=\"INPUT_" + ReportType + ".xsd\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ReportType=\"" + ReportType + "\">");
		}
	}

	/// <summary>
	/// Writes sections with the NotStandard mark of <see cref="OsmanthusCertificateSectionSerializer"/>
	/// and every other report item as plain XML.
	/// </summary>
	public class OsmanthusCertificateXmlSerializer : SerializerDelegator
	{
		public OsmanthusCertificateXmlSerializer()
			: base(new XMLSerializer())
		{
			addSerializer("Section", new OsmanthusCertificateSectionSerializer());
		}
	}
}
