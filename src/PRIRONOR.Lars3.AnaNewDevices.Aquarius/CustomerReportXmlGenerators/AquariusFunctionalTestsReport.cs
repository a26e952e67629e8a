using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using StdSerializer = PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    /// <summary>
    /// Functional tests report of an Aquarius titrator; all behaviour comes from the base class.
    /// </summary>
    public class AquariusFunctionalTestsReport : AquariusFunctionalTestsBaseReport
    {
        public AquariusFunctionalTestsReport(ICustomerReport customerReport, string deviceName = "")
            : base(customerReport, deviceName)
        {
        }
    }

    /// <summary>
    /// Writes the functional tests (and maintenance) reports of the titrators as "TitrationOperationalTest"
    /// XML.
    /// </summary>
    public class AquariusFunctionalTestsReportXmlGenerator : CertificateBaseXmlGenerator
    {
        public AquariusFunctionalTestsReportXmlGenerator(string filename, ICustomerReport inReport)
            : base(filename, inReport, new AquariusFunctionalTestsReportXmlSerializer())
        {
        }

        protected AquariusFunctionalTestsReportXmlGenerator(string filename, ICustomerReport inReport, IReportItemSerializer inSerializer)
            : base(filename, inReport, inSerializer)
        {
        }

        /// <summary>
        /// The XML declaration and the Report root element with the operational test schema.
        /// </summary>
        protected override void insertReportPrologue()
        {
            m_StreamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            m_StreamWriter.WriteLine(
                "<Report xsi:noNamespaceSchemaLocation=\"INPUT_TitrationOperationalTest.xsd\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ReportType=\"TitrationOperationalTest\">");
        }
    }

    /// <summary>
    /// Sections, tables and the signature of the titrator reports; the report parts holding them and
    /// the other items are written as plain XML.
    /// </summary>
    public class AquariusFunctionalTestsReportXmlSerializer : SerializerDelegator
    {
        public AquariusFunctionalTestsReportXmlSerializer()
            : base(new StdSerializer.XMLSerializer())
        {
            addSerializer("Section", new AquariusFunctionalTestsSectionSerializer());
            addSerializer("Table", new AquariusFunctionalTestsTableSerializer());
            addSerializer("Signature", new AquariusSignatureSerializer());
        }
    }

    /// <summary>
    /// A section, with the "NotStandard" attribute when its metadata carries one.
    /// </summary>
    public class AquariusFunctionalTestsSectionSerializer : CertificateSectionSerializer
    {
        protected override string getAttributeListClassElement(ICustomerReportItem customerReportItem, bool inclAttributeType)
        {
            var result = base.getAttributeListClassElement(customerReportItem, inclAttributeType);
            if (customerReportItem.getMetaData().ContainsKey("NotStandard"))
            {
                result += " NotStandard=\"" + customerReportItem.getMetaDataValue("NotStandard") + "\"";
            }
            return result;
        }
    }
}
