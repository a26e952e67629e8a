using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators
{
    /// <summary>
    /// The functional test report of an InMotion: the last section each InMotion activity wrote
    /// into the customer report, in the order the activities first ran, then the certificate data
    /// the create report step collected. The InMotion tests have no as-found and as-left parts, so
    /// the report has no summary.
    /// </summary>
    public class InMotionFunctionalTestsReport : AnaNewDevicesCertificateBaseReport
    {
        private const string CertificateDataId = "CertificateData";

        public InMotionFunctionalTestsReport(ICustomerReport customerReport)
            : base(customerReport, "InMotion")
        {
        }

        protected override string FrontPageTitle => InMotionText.FunctionalTestsReportTitle;

        protected override string ProcedureText => InMotionText.FunctionalTestsProcedureText;

        protected override bool HasSummarySection => false;

        /// <summary>
        /// The name the report type has in its XML root element.
        /// </summary>
        protected virtual string ReportType => "InMotionFunctionalTestsReport";

        protected override List<Section> GetMergedAsFoundAsLeftSections(ICustomerReportItem content, Dictionary<object, int> lastAsFoundIndex, Dictionary<object, int> lastAsLeftIndex)
        {
            var order = new List<string>();
            var sections = new Dictionary<string, Section>();
            for (var index = 0; index < (content?.getNoOfChildren() ?? 0); index++)
            {
                var section = content.getChild(index) as Section;
                InMotionActivity activity;
                if (section == null || !Enum.TryParse(section.getItemId(), out activity))
                {
                    continue;
                }
                if (!sections.ContainsKey(activity.ToString()))
                {
                    order.Add(activity.ToString());
                }
                sections[activity.ToString()] = section;
            }
            return order.ConvertAll(id => sections[id]);
        }

        protected override Section CreateSectionBeforeRemarks(int startIndexOfSection)
        {
            Section certificateData = null;
            for (var index = 0; index < (ContentItem?.getNoOfChildren() ?? 0); index++)
            {
                if (ContentItem.getChild(index).getItemId() == CertificateDataId)
                {
                    certificateData = ContentItem.getChild(index) as Section;
                }
            }
            return certificateData ?? new Section(CertificateDataId, string.Empty);
        }

        protected override XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport)
        {
            return new InMotionReportXmlGenerator(filename, inReport, ReportType);
        }
    }

    /// <summary>
    /// Writes an InMotion report into its XML file; the report type names the schema and the
    /// ReportType of the root element.
    /// </summary>
    public class InMotionReportXmlGenerator : CertificateBaseXmlGenerator
    {
        private readonly string _reportType;

        public InMotionReportXmlGenerator(string filename, ICustomerReport inReport, string reportType)
            : base(filename, inReport, new XMLSerializer())
        {
            _reportType = reportType;
        }

        protected override void insertReportPrologue()
        {
            m_StreamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            m_StreamWriter.WriteLine("<Report xsi:noNamespaceSchemaLocation=\"INPUT_" + _reportType + ".xsd\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ReportType=\"" + _reportType + "\">");
        }
    }
}
