using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    /// <summary>
    /// Base for report creators. It holds the XML framing strings and the item-type-to-serializer
    /// map that WriteFinalReport passes to the generator. Each subclass supplies the report content
    /// through AssembleFinalReport.
    /// </summary>
    public abstract class WorkflowProCustomerReportCreator : IWorkflowProCustomerReportCreator
    {
        protected readonly ILogger Logger = new Logger();
        protected CertificateBaseProXmlGenerator _CertificateBaseProXmlGenerator;
        protected TypeOfReport _ReportType;
        protected string _XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        protected string _XMLRootNoteName = "ROOT";
        protected string _XMLRootNoteAttributeName = null;
        protected string _XMLRootNoteAttributeXmlnsXsi = "http://www.w3.org/2001/XMLSchema-instance";
        protected string _XMLRootNoteAttributeXmlnsXsd = "http://www.w3.org/2001/XMLSchema";
        protected string _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation = "INPUT_ROOT.xsd";
        protected string _XMLRootNoteAttributeReportType = "RootReport";
        protected string _XMLEpilogue = null;
        protected IDictionary<string, IReportItemSerializer> _SerializerDictionary;
        protected ICore _core;
        protected IArmService _armService;

        /// <summary>
        /// The serializer map starts empty. Only Initialize fills it, through
        /// SetUpSerializerDictionary.
        /// </summary>
        public WorkflowProCustomerReportCreator(ICore core, IArmService armService)
        {
            _core = core;
            _armService = armService;
            _SerializerDictionary = new Dictionary<string, IReportItemSerializer>();
        }

        /// <summary>
        /// Restores the report type, prologue, root name and epilogue, and empties the serializer
        /// map. This lets a second Initialize add the same keys again without Dictionary.Add
        /// throwing on duplicates. The root attribute fields are not reset here.
        /// </summary>
        public void Reset()
        {
            _ReportType = default(TypeOfReport);

            _XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            _XMLRootNoteName = "ROOT";
            _XMLEpilogue = null;

            _SerializerDictionary.Clear();
        }

        /// <summary>
        /// initial all information like constants and serializer for the concret CertificateGeneratorProcess
        /// </summary>
        /// <param name="reportType">enum-type with the information for which report the process is</param>
        /// <returns>a new ICustomerReport-Object for the Bin-File</returns>
        public virtual ICustomerReport Initialize(TypeOfReport reportType)
        {
            // Reset must come first. SetUpSerializerDictionary uses Add, which throws
            // ArgumentException if a key from an earlier run is still in the map.
            this.Reset();

            // The given type is taken only when the field reads None after Reset. Otherwise an
            // exception is thrown and no serializers are set up.
            if (TypeOfReport.None == _ReportType)
            {
                _ReportType = reportType;


                // default-values 
                _XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                _XMLRootNoteName = "ROOT";
                _XMLEpilogue = null;

                // set-up serializer for given report type
                SetUpSerializerDictionary(_ReportType);

                // return needed ICustomerReport-file
                return GetNewCustomerReportForFinalFile(_ReportType);
            }
            else
            {
                throw new Exception("Error: Report Type is not supported");
            }
        }

        /// <summary>
        /// setup the serializer-dictionary according to the type of report. 
        /// this dictionary contains the serializer for each itemType in the Report
        /// </summary>
        /// <param name="reportType"></param>
        protected virtual void SetUpSerializerDictionary(TypeOfReport reportType)
        {
            // Maps each report item type name to the serializer that writes it. Plain items use
            // the standard serializer; layout-specific tables and rows use the pro serializer.
            // Each key may be added only once, because Add throws on a repeat.
            XMLSerializer serialStd = new XMLSerializer();
            XMLProSerializer serialPro = new XMLProSerializer();

            // The root node is keyed by the current root name. Any change to _XMLRootNoteName must
            // therefore happen before this line, or the root element has no entry under its new
            // name.
            _SerializerDictionary.Add(_XMLRootNoteName, serialStd);

            // "normal" item-types
            _SerializerDictionary.Add("Text", serialStd);
            _SerializerDictionary.Add("Title", serialStd);

            // section
            _SerializerDictionary.Add("Section", serialPro);


            // normal tables
            _SerializerDictionary.Add("Table", serialStd);

            _SerializerDictionary.Add("OneColumnTable", serialPro);
            _SerializerDictionary.Add("OneColumnNoGridTable", serialPro);

            _SerializerDictionary.Add("TwoColumnTable", serialPro);
            _SerializerDictionary.Add("TwoColumnChecklistTable", serialPro);
            _SerializerDictionary.Add("TwoColumnNoGridTable", serialPro);
            _SerializerDictionary.Add("LabeledTwoColumnsWithSpaceTable", serialPro);
            _SerializerDictionary.Add("LabeledTwoColumnsSplittedWithSpaceTable", serialPro);

            _SerializerDictionary.Add("ThreeColumnTable", serialPro);
            _SerializerDictionary.Add("ThreeColumnNoGridTable", serialPro);
            _SerializerDictionary.Add("ThreeColumnChecklistTable", serialPro);
            _SerializerDictionary.Add("LabeledThreeColumnsTable", serialPro);

            _SerializerDictionary.Add("FourColumnTable", serialPro);
            _SerializerDictionary.Add("FourColumnNoGridTable", serialPro);
            _SerializerDictionary.Add("LabeledFourColumnsTable", serialPro);
            _SerializerDictionary.Add("LabeledFourColumnsWithSpaceTable", serialPro);

            _SerializerDictionary.Add("LabeledFiveColumnsTable", serialPro);

            _SerializerDictionary.Add("OnePictureTable", serialPro);
            _SerializerDictionary.Add("TwoPictureTable", serialPro);


            // normal rows
            _SerializerDictionary.Add("Row", new XMLSerializer());

            _SerializerDictionary.Add("OneColumnRow", serialPro);
            _SerializerDictionary.Add("OneColumnNoGridRow", serialPro);

            _SerializerDictionary.Add("TwoColumnRow", serialPro);
            _SerializerDictionary.Add("TwoColumnChecklistTableRow", serialPro);
            _SerializerDictionary.Add("TwoColumnNoGridRow", serialPro);
            _SerializerDictionary.Add("LabeledTwoColumnsWithSpaceRow", serialPro);
            _SerializerDictionary.Add("LabeledTwoColumnsSplittedWithSpaceRow", serialPro);

            _SerializerDictionary.Add("ThreeColumnRow", serialPro);
            _SerializerDictionary.Add("ThreeColumnNoGridRow", serialPro);
            _SerializerDictionary.Add("ThreeColumnChecklistRow", serialPro);
            _SerializerDictionary.Add("LabeledThreeColumnsRow", serialPro);

            _SerializerDictionary.Add("FourColumnRow", serialPro);
            _SerializerDictionary.Add("FourColumnNoGridRow", serialPro);
            _SerializerDictionary.Add("LabeledFourColumnsRow", serialPro);
            _SerializerDictionary.Add("LabeledFourColumnsWithSpaceRow", serialPro);

            _SerializerDictionary.Add("LabeledFiveColumnsRow", serialPro);

            _SerializerDictionary.Add("OnePictureRow", serialPro);
            _SerializerDictionary.Add("TwoPictureRow", serialPro);

            // signature row
            _SerializerDictionary.Add("Signature", serialPro);

            // page break
            _SerializerDictionary.Add("PageBreak", serialPro);
        }



        /// <summary>
        /// Returns the type of the report - this is determend on first initialization 
        /// </summary>
        /// <returns></returns>
        public TypeOfReport getTypeOfReport()
        {
            return _ReportType;
        }

        /// <summary>
        /// takes the type of the report and manipulates it to a type of a bin-file
        /// WorkflowPro does not use different bin and page files, therefore the basic function just return the given type
        /// and our use the analyzers to create one file
        /// </summary>
        /// <param name="typeOfReport"></param>
        /// <returns></returns>
        public virtual TypeOfReport getTypeOfBINReport(TypeOfReport typeOfReport)
        {
            return typeOfReport;
        }

        /// <summary>
        /// generates the finale report with the given xml-generators and save them to the given path
        /// </summary>
        /// <param name="typeOfReport">report-type -> that is needed to get the correct Generator</param>
        /// <param name="path">path, where the report should be save</param>
        /// <param name="finaleReport">finale report itself</param>
        public virtual void WriteFinalReport(TypeOfReport typeOfReport, string path, ICustomerReport finaleReport)
        {
            // create new process with a xml-generator for the file-information

            _CertificateBaseProXmlGenerator = new CertificateBaseProXmlGenerator(path, finaleReport);

            // The generator receives the framing strings as finished text. Attribute values are
            // inserted as they are, so they must already be valid XML attribute content.
            _CertificateBaseProXmlGenerator.XMLPrologue = _XMLPrologue;

            // Builds the opening root tag. Each attribute is written only when its field is
            // non-null, so a subclass drops one by setting it to null. With the defaults this
            // gives <ROOT xmlns:xsi="..." xmlns:xsd="..."
            // xsi:noNamespaceSchemaLocation="INPUT_ROOT.xsd" ReportType="RootReport">.
            string tempXMLRootNoteStart = "<" + _XMLRootNoteName;
            if (null != _XMLRootNoteAttributeName)
                tempXMLRootNoteStart += " name=\"" + _XMLRootNoteAttributeName + "\"";

            if (null != _XMLRootNoteAttributeXmlnsXsi)
                tempXMLRootNoteStart += " xmlns:xsi=\"" + _XMLRootNoteAttributeXmlnsXsi + "\"";

            if (null != _XMLRootNoteAttributeXmlnsXsd)
                tempXMLRootNoteStart += " xmlns:xsd=\"" + _XMLRootNoteAttributeXmlnsXsd + "\"";

            if (null != _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation)
                tempXMLRootNoteStart += " xsi:noNamespaceSchemaLocation=\"" + _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation + "\"";

            if (null != _XMLRootNoteAttributeReportType)
                tempXMLRootNoteStart += " ReportType=\"" + _XMLRootNoteAttributeReportType + "\"";

            tempXMLRootNoteStart += ">";

            _CertificateBaseProXmlGenerator.XMLRootNoteStart = tempXMLRootNoteStart;

            // Uses the same root name as the opening tag, so both tags stay matched.
            _CertificateBaseProXmlGenerator.XMLRootNoteEnd = "</" + _XMLRootNoteName + ">";

            _CertificateBaseProXmlGenerator.XMLEpilogue = _XMLEpilogue;


            // Hands over every map entry. Initialize must have run first, or the map is empty.
            foreach (KeyValuePair<string, IReportItemSerializer> entry in _SerializerDictionary)
            {
                _CertificateBaseProXmlGenerator.AddSerializer(entry.Key, entry.Value);
            }

            _CertificateBaseProXmlGenerator.AssignDefaultSerializers();


            // All setters and serializers above must be in place before this call, since the
            // report is produced from them.
            _CertificateBaseProXmlGenerator.generateReport(); // goes into BaseGenerator!!!!
        }


        /// <summary>
        /// Returns a new empty CustomerReport for every report type. The type parameter is not used
        /// here.
        /// </summary>
        public virtual ICustomerReport GetNewCustomerReportForBinFile(TypeOfReport reportType)
        {
            return new CustomerReport();
        }

        public virtual ICustomerReport GetNewCustomerReportForFinalFile(TypeOfReport reportType)
        {
            return new CustomerReport();
        }


        /// <summary>
        /// build the main content of the report - this function needs to be overwritten by each creator itself, it it is specific for
        /// the report
        /// </summary>
        /// <param name="collectedBinData"></param>
        /// <returns></returns>
        public abstract Task<ICustomerReport> AssembleFinalReport(TypeOfReport reportType, ICustomerReport collectedBinData, ICustomerReport finalReport);


        /// <summary>
        /// extracts the main-content node of the report - if the id is false -> "special" message is send to logger
        /// </summary>
        /// <param name="collectedBinData">read report</param>
        /// <returns>the main-content node</returns>
        protected ICustomerReportItem getBinMainContentItem(ICustomerReport collectedBinData)
        {
            // Expects the main content to be the third child (index 2) with item id
            // "MainContent_Id". Any other layout logs at debug level and returns null, so callers
            // must handle null.
            if (collectedBinData.getChild(2).getItemId() == "MainContent_Id")
            {
                return collectedBinData.getChild(2);
            }
            else
            {
                Logger.Debug("Your BinFile has a special structure, overwrite getBinMainContentItem(..) ");
                return null;
            }
        }

        /// <summary>
        /// Reads the signature file name of the current technician from the rights-management XML.
        /// Throws DsmNoUserException when no user information comes back. Throws
        /// DsmServiceProviderException when the SignatureFile node is missing. LoadXml throws
        /// XmlException if the response is not well-formed XML.
        /// </summary>
        protected async Task<string> GetSignatureFile()
        {
            var me = await _armService.GetUserInformationAsync();
            if (me == null)
            {
                throw new DsmNoUserException();
            }
            var rightsData = await _armService.GetRightsManagementDataAsync(me.TechnicianID, ServiceTools.Workflow);
            var rightsDoc = new System.Xml.XmlDocument();
            rightsDoc.LoadXml(rightsData);

            // The path starts at the document node, so it matches only when DRM is the root
            // element. A node that exists but is empty returns an empty string.
            var signatureFileNode = rightsDoc.SelectSingleNode("DRM/UserDetails/SignatureFile");
            if (signatureFileNode == null)
            {
                throw new DsmServiceProviderException();
            }
            else
            {
                return signatureFileNode.InnerText;
            }
        }
    }
}
