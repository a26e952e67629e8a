/*
 * Produces the Cellula functional test customer report and its XML form. The report class sets the
 * title, procedure text and section contents, and hands the writing to a certificate XML generator
 * that writes the prologue and root element with a fixed schema and report type. That generator's
 * serializer delegates by item kind: sections gain an optional NotStandard attribute, tables get
 * element names chosen by column count and parent id, and signatures are written as a Signature
 * element with key, label and signature data.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportGenerators;
using StdSerializer = PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.CustomerReportXmlGenerators
{
    public class CellulaFunctionalTestsReport:CellulaBaseReport
    {
        private readonly string _deviceName;

        protected override bool HasSummarySection
        {
            get { return true;}
        }

        protected override string FrontPageTitle
        {
            get { return AquariusText.FunctionalTestReportTitle; }
        }

        protected override string ProcedureText
        {
            // The device name passed to the constructor fills the format placeholder of the
            // resource text.
            get { return string.Format(AquariusText.FunctionalTestReportProceedureText, _deviceName);}
        }

        public CellulaFunctionalTestsReport(ICustomerReport customerReport, string deviceName = "") : base(customerReport, deviceName)
        {
            _deviceName = deviceName;
        }

        /// <summary>
        /// Created once per report and returned by GetMergedAsFoundAsLeftSections on every call.
        /// </summary>
        private List<Section> _reportSections = new List<Section>();

        /// <summary>
        /// Ignores the content and both index maps and always returns the same list instance, so
        /// callers share one list.
        /// </summary>
        protected override List<Section> GetMergedAsFoundAsLeftSections(ICustomerReportItem content, Dictionary<object, int> lastAsFoundIndex,
            Dictionary<object, int> lastAsLeftIndex)
        {
            return _reportSections;
        }

        protected override Section CreateSectionBeforeRemarks(int startIndexOfSection)
        {
            return new Section("", "");
        }

        /// <summary>
        /// Ignores both result maps and returns a new section built from two empty strings.
        /// </summary>
        protected override Section CreateSummarySection(Dictionary<object, ExecutorResult> asFoundResults, Dictionary<object, ExecutorResult> asLeftResults)
        {
            return new Section("","");
        }

        protected override XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport)
        {
            return new AquariusFunctionalTestsReportXmlGenerator(filename, inReport);
        }
    }

    public class AquariusFunctionalTestsReportXmlGenerator : CertificateBaseXmlGenerator
    {
        /// <summary>
        /// Supplies the report's own serializer set. The protected overload lets a subclass pass a
        /// different serializer.
        /// </summary>
        public AquariusFunctionalTestsReportXmlGenerator(string filename, ICustomerReport inReport)
            : base(filename, inReport, new AquariusFunctionalTestsReportXmlSerializer())
        {
        }

        protected AquariusFunctionalTestsReportXmlGenerator(string Filename, ICustomerReport inReport, IReportItemSerializer inSerializer)
            : base(Filename, inReport, inSerializer)
        {
        }

        /// <summary>
        /// Writes the XML declaration and the opening Report tag, with its schema location, the XML
        /// Schema namespaces and the ReportType attribute.
        /// </summary>
        protected override void insertReportPrologue()
        {
            m_StreamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            m_StreamWriter.WriteLine(
                "<Report xsi:noNamespaceSchemaLocation=\"INPUT_TitrationOperationalTest.xsd\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ReportType=\"TitrationOperationalTest\">");
        }
    }

    public class AquariusFunctionalTestsReportXmlSerializer : SerializerDelegator
    {
        /// <summary>
        /// The standard provider's null serializer is the base delegate. The three registrations
        /// send Section, Table and Signature items to the custom serializers below.
        /// </summary>
        public AquariusFunctionalTestsReportXmlSerializer()
            : base(StdSerializer.StdSerializerProvider.getNullSerializer())
        {
            addSerializer("Section", new AquariusFunctionalTestsSectionSerializer());
            addSerializer("Table", new AquariusFunctionalTestsTableSerializer());
            addSerializer("Signature", new AquariusSignatureSerializer());
        }
    }
    
    public class AquariusFunctionalTestsSectionSerializer : CertificateSectionSerializer
    {
        /// <summary>
        /// Extends the base attribute list. If the item's metadata has a NotStandard key, its value
        /// is appended; for example, NotStandard = true adds NotStandard="true".
        /// </summary>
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

    public class AquariusFunctionalTestsTableSerializer : CertificateTableSerializer
    {
        /// <summary>
        /// Sets every out parameter to an unsupported default first, because C# requires all of
        /// them to be assigned on each path. It then picks element names only for items whose
        /// runtime type is exactly Table.
        /// </summary>
        protected override void getSmartCheckTableInfo(ICustomerReportItem customerReportItem, out bool isTableSupported, out int NoOfColumns,
            out string TableElementName, out string RowElementName)
        {
            isTableSupported = false;
            NoOfColumns = -1;
            TableElementName = "";
            RowElementName = "";
            // An item that is not a Table skips the whole branch and ends at the warning log with
            // the defaults.
            var table = customerReportItem as Table;
            if (table != null)
            {
                NoOfColumns = TableBuilder.getNoOfColumns(table);
                // Because the type name must match exactly, a Table subclass keeps the defaults,
                // except for the column count already read.
                if (table.GetType().Name.Equals("Table"))
                {
                    switch (NoOfColumns)
                    {
                        case 1:
                            // A one-column table under the Remarks item gets the no-grid layout.
                            // Any other one-column table is left to the base serializer.
                            if (customerReportItem.getParent().getItemId() == "Remarks")
                            {
                                TableElementName = "OneColumnNoGridTable";
                                RowElementName = "OneColumnNoGridRow";
                                isTableSupported = true;
                            }
                            else
                            {
                                base.getSmartCheckTableInfo(customerReportItem, out isTableSupported, out NoOfColumns, out TableElementName, out RowElementName);
                            }
                            break;
                        case 2:
                            // Two-column tables whose parent id starts with TestEquipment, for
                            // example "TestEquipment2", get the no-grid layout. All other
                            // two-column tables are written as checklist tables.
                            if (customerReportItem.getParent().getItemId().StartsWith("TestEquipment"))
                            {
                                TableElementName = "TwoColumnNoGridTable";
                                RowElementName = "TwoColumnNoGridRow";
                                isTableSupported = true;
                            }
                            else
                            {
                                TableElementName = "TwoColumnChecklistTable ";
                                RowElementName = "TwoColumnChecklistTableRow ";
                                isTableSupported = true;
                            }
                            break;
                        case 3:
                            TableElementName = "LabeledThreeColumnsTable";
                            RowElementName = "LabeledThreeColumnsRow";
                            isTableSupported = true;
                            break;
                        case 4:
                            TableElementName = "LabeledFourColumnsTable";
                            RowElementName = "LabeledFourColumnsRow";
                            isTableSupported = true;
                            break;
                        // Column counts outside 1 to 4, including 0, are decided by the base
                        // serializer.
                        default:
                            base.getSmartCheckTableInfo(customerReportItem, out isTableSupported, out NoOfColumns, out TableElementName, out RowElementName);
                            break;
                    }
                }
                // Returning here keeps tables from reaching the warning below.
                return;
            }
            writeLog(StdSerializer.eLogMsgType.WARNING, "<!-- ", "CustomerReportItem " + customerReportItem.getClassName() + " is not a Table", "-->");
        }

        protected override string getLabelAttributStringForTableElement(ICustomerReportItem inTable)
        {
            // A null item cannot produce a label, so it is logged as an error and an empty
            // attribute string is returned.
            if (inTable != null)
            {
                string tableLabel = inTable.getTitleAndValueAsOneString(" ");

                return tableLabel.Length > 0 ? base.getLabelAttributStringForTableElement(inTable) : " Label=\"" + tableLabel + "\"";
            }
            writeLog(StdSerializer.eLogMsgType.ERROR, "<!-- ", "Can't create AttributeString for a TableElemet, if CustomerReportItem doesn't exist", "-->");
            return "";
        }
    }

    public class AquariusSignatureSerializer : StdSerializer.XMLSerializer
    {
        /// <summary>
        /// Every item this serializer handles is written as a Signature element, whatever its own
        /// class.
        /// </summary>
        protected override string getElementName(ICustomerReportItem customerReportItem)
        {
            return "Signature";
        }

        protected override string getAttributeListClassElement(ICustomerReportItem customerReportItem, bool inclAttributeType)
        {
            // For example, an item with id Sig1 and title Engineer gives Key="Sig1"
            // Label="Engineer". SignatureData is added only when the item is an
            // ICustomerReportSignature.
            string result = " Key=\"" + customerReportItem.getItemId() + "\"" +
                                " Label=\"" + customerReportItem.getTitle() + "\"";

            var signatureForBB = customerReportItem as ICustomerReportSignature;
            if (signatureForBB != null)
            {
                result += " SignatureData=\"" + signatureForBB.SignatureValue + "\"";
            }
            return result;
        }
    }
}
