/*
 * Writes an Aquarius maintenance report as an XML certificate file and leaves the body to
 * CertificateBaseXmlGenerator. The public constructor fixes the serializer to
 * AquariusFunctionalTestsReportXmlSerializer, while the protected one lets subclasses supply
 * another. insertReportPrologue then writes the XML declaration and the opening Report element.
 */
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public class AquariusMaintenanceReportXmlGenerator : CertificateBaseXmlGenerator
    {
        public AquariusMaintenanceReportXmlGenerator(string filename, ICustomerReport inReport)
            : base(filename, inReport, new AquariusFunctionalTestsReportXmlSerializer())
        {

        }

        protected AquariusMaintenanceReportXmlGenerator(string Filename, ICustomerReport inReport, IReportItemSerializer inSerializer)
              : base(Filename, inReport, inSerializer)
        {
            // do nothing
        }

        /// <summary>
        /// The XML declaration has to be the first line of the file, so it is written before the
        /// Report element.
        /// </summary>
        protected override void insertReportPrologue()
        {
            m_StreamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            m_StreamWriter.WriteLine(@"<Report xsi:noNamespaceSchemaLocation=""INPUT_TitrationMaintenance.xsd"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" ReportType=""TitrationMaintenance"">");
        }
    }
}
