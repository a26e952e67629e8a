/*
 * Builds the functional-test customer report. Initialize configures the XML prologue, root element
 * settings and serializers, but only for the FunctionalTest report type; it must run first because
 * SetUpSerializerDictionary checks the _ReportType field that Initialize sets. AssembleFinalReport
 * then fills a final report from collected bin data: title, procedure, an optional signature
 * section, instrument information and checks, then sensor input and remarks sections, and finally
 * an end-of-document marker. If the bin data has no main content item, only the title is added.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.WorkflowHelpers;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Properties;
using Text = PRIRONOR.Lars3.Properties.Text;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest
{
    public class FunctionalTestReportCreator : WorkflowProCustomerReportCreator
    {
        public FunctionalTestReportCreator(ICore core, IArmService armService) : base(core, armService)
        {
        }

        public override ICustomerReport Initialize(TypeOfReport reportType)
        {
            // Reset runs before the type check, so it also happens when the type is unsupported
            // and null is returned.
            base.Reset();
            if (TypeOfReport.FunctionalTest == reportType)
            {
                _ReportType = reportType;
                _XMLPrologue                           = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                _XMLRootNoteName                       = "Report";
                _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation = "INPUT_pHLabFunctionalTest.xsd";
                _XMLRootNoteAttributeReportType        = "pHLabFunctionalTest";
                // This report type writes no epilogue after the root element.
                _XMLEpilogue                           = null;
                Logger.Debug("Info: " + typeof(WorkflowProCustomerReportCreator).Name + " has been initialized");
                // Must come after _ReportType is assigned, because SetUpSerializerDictionary tests
                // that field rather than its parameter.
                SetUpSerializerDictionary(_ReportType);
                return new CustomerReport();
            }
            Logger.Error("Error: Report Type is not supported, ReportCreator has not been initialized");
            // Callers get null for every report type other than FunctionalTest.
            return null;
        }

        protected override void SetUpSerializerDictionary(TypeOfReport reportType)
        {
            // Tests the field set by Initialize, not reportType, so the result depends on
            // Initialize having run first.
            if (TypeOfReport.FunctionalTest == _ReportType)
            {
                base.SetUpSerializerDictionary(reportType);
                // Registers an XML serializer for "BinSection" on top of the entries added by the
                // base class.
                _SerializerDictionary.Add("BinSection", new XMLSerializer());
            }
            else
            {
                Logger.Error("Error: Report Type is not supported, no serializer has been added");
            }
        }

        public override async Task<ICustomerReport> AssembleFinalReport(TypeOfReport reportType, ICustomerReport collectedBinData, ICustomerReport finalReport)
        {
            // Add Report Title section
            FinalReportHelper.addReportTitleSectionToFirstPage(reportType, ref finalReport, NineFocusText.FunctionalTestReportTitle);

            // Extract main content item of collected bin data ( has a <data> tag in the created xml report) 
            ICustomerReportItem MainContentItemOfBinData = getBinMainContentItem(collectedBinData);
            // Without a main content item nothing else can be extracted, so the report returns
            // with just its title section.
            if (MainContentItemOfBinData == null)
            {
                return finalReport;
            }

            // Add procedure information
            NineFocusReportHelper.AddProcedureSectionToFirstPage(
                reportType, ref MainContentItemOfBinData, ref finalReport, NineFocusText.FunctionalTestReportProcedure, _core);

            // Add signature and testing date section
            string signatureFile = await GetSignatureFile();
            // When no signature file is found, the signature and testing-date section is left out
            // entirely.
            if (!string.IsNullOrEmpty(signatureFile))
            {
                FinalReportHelper.addSectionWithSignatureAndTestingDatesToFirstPage(
                    reportType, ref finalReport, signatureFile);
            }

            // Add instrument information section 
            NineFocusReportHelper.AddInstrumentInformationSectionToMainContent(
                reportType, ref MainContentItemOfBinData, ref finalReport);

            // Add verification and functional checks section
            NineFocusReportHelper.AddVerificationAndFunctionalChecksSectionIfAvailable(
                reportType, ref MainContentItemOfBinData, ref finalReport);
            // Add Sensor input section
            Section sensorInputSection = new Section("", "", NineFocusText.SensorInputs, "", null);
            // The count is taken before filling so the later comparison shows whether any helper
            // added tables; for example, 0 before and 3 after means the section is added.
            int sensorInputSectionChildrenCountBeforeAdding = sensorInputSection.getNoOfChildren();
            // AmmPhRedoxIon sensor tables are added before AmmCond ones, which fixes their order
            // inside the section.
            NineFocusReportHelper.AddAllSensorResultTablesToSection(reportType, ModuleType.AmmPhRedoxIon, MainContentItemOfBinData, ref sensorInputSection);
            NineFocusReportHelper.AddAllSensorResultTablesToSection(reportType, ModuleType.AmmCond, MainContentItemOfBinData, ref sensorInputSection);

            // Add interface input measurements
            NineFocusReportHelper.AddAllInterfaceTestResultTablesToReportSection(
                reportType, ModuleType.DoSensorDes, MainContentItemOfBinData, ref sensorInputSection);
            // Interface test tables for DoSensorDes and Dmm go into the same sensor input section,
            // after the sensor tables.
            NineFocusReportHelper.AddAllInterfaceTestResultTablesToReportSection(
                reportType, ModuleType.Dmm, MainContentItemOfBinData, ref sensorInputSection);

            // only add sensor input section if table items are available
            if (sensorInputSection.getNoOfChildren() > sensorInputSectionChildrenCountBeforeAdding)
            {
                // Main content follows call order, so sensor inputs appear after instrument
                // information and checks and before remarks.
                finalReport.addItemToMainContent(sensorInputSection);
            }

            // Add remarks 
            Section remarksSection = new Section("", "", Text.RemarksTitle, "", null);
            // Same before-and-after child count check as the sensor section, so an empty remarks
            // section is never added.
            int remarksSectionChildrenCountBeforeAdding = remarksSection.getNoOfChildren();
            FinalReportHelper.AddAllWorkflowRemarksToSection(reportType, MainContentItemOfBinData, ref remarksSection, false, "Remarks");
            // only add remarks section if child items are available
            if (remarksSection.getNoOfChildren() > remarksSectionChildrenCountBeforeAdding)
            {
                finalReport.addItemToMainContent(remarksSection);
            }
            // The end marker is added last so it follows every optional section.
            FinalReportHelper.AddEndOfDocument(finalReport);
            return finalReport;
        }
    }
}
