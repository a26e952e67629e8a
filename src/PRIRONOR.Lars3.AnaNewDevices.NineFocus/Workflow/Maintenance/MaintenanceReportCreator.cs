/*
 * Builds the maintenance report from data collected from a bin file. Initialize resets the base
 * creator and, only for TypeOfReport.Maintenance, stores the report type, sets the XML prologue
 * and root-node attributes, and registers serializers; for any other type it logs an error and
 * returns null. AssembleFinalReport then fills the given final report in a fixed order: title,
 * procedure, optional signature, instrument information and checks, then sensor inputs,
 * certification tools and remarks sections, then the end-of-document marker.
 * SetUpSerializerDictionary tests the stored _ReportType, so Initialize must set that field before
 * calling it.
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Maintenance
{
    /// <summary>
    /// Report creator for the Maintenance report type that uses the base class's serialization,
    /// adds a serializer for the bin section and lays out the maintenance report's sections.
    /// </summary>
    public class MaintenanceReportCreator : WorkflowProCustomerReportCreator
    {
        /// <summary>
        /// Constructor to fulfill interface
        /// See: <see cref="ICustomerReportCreator"/>
        /// </summary>
        /// <param name="core"></param>
        public MaintenanceReportCreator(ICore core, IArmService armService) : base(core, armService) { }

        /// <summary>
        /// Initializes this report creator
        /// </summary>
        /// <param name="reportType">Report type to initialize</param>
        /// <returns>An empty report to fill</returns>
        public override ICustomerReport Initialize(TypeOfReport reportType)
        {
            // Reset runs before the type check, so the base state is reset even when the requested
            // type is rejected.
            base.Reset();
            if (TypeOfReport.Maintenance == reportType)
            {
                // Must be assigned before SetUpSerializerDictionary below, because that method
                // checks this field rather than its parameter.
                this._ReportType = reportType;
                this._XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                this._XMLRootNoteName = "Report";
                this._XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation = "INPUT_pHLabPM.xsd";
                this._XMLRootNoteAttributeReportType = "pHLabPM";
                // No closing text is written after the root node for this report type.
                this._XMLEpilogue = null;

                Logger.Debug("Info: WorkflowProCustomerReportCreator has been initialized");
                this.SetUpSerializerDictionary(this._ReportType);

                return new CustomerReport();
            }
            else
            {
                // Callers get null here instead of a report, so they must check the result before
                // filling it.
                Logger.Error("Error: Report Type is not supported, ReportCreator has not been initialized");
                return null;
            }
        }

        /// <summary>
        /// Sets up Dictonary for serialisation of every element of every module
        /// </summary>
        /// <param name="reportType">Type of report to create</param>
        protected override void SetUpSerializerDictionary(TypeOfReport reportType)
        {
            // Uses the field set by Initialize; if the field does not yet hold Maintenance, no
            // serializers are registered, even when the parameter does.
            if (TypeOfReport.Maintenance == this._ReportType)
            {
                base.SetUpSerializerDictionary(reportType);

                // Registers a serializer for the "BinSection" element after the base entries.
                this._SerializerDictionary.Add("BinSection", new XMLSerializer());
            }
            else
            {
                Logger.Error("Error: Report Type is not supported, no serializer has been added");
            }
        }

        /// <summary>
        /// Assembles final report
        /// </summary>
        /// <param name="reportType">Type of report n the form TypeOfReport.Maintenance, TypeOfReport.FunctionalAndVerification or TypeOfReport.Verification</param>
        /// <param name="collectedBinData">Serialized data of bin file transformed to CustomerReportItem type</param>
        /// <param name="finalReport">Report</param>
        /// <returns>Report with all bin data</returns>
        public override async Task<ICustomerReport> AssembleFinalReport(TypeOfReport reportType, ICustomerReport collectedBinData, ICustomerReport finalReport)
        {
            //#################
            //Title page
            //#################
            FinalReportHelper.addReportTitleSectionToFirstPage(reportType, ref finalReport, NineFocusText.MaintenanceReportTitle);

            //#################
            //MainContent
            //#################
            ICustomerReportItem MainContentItemOfBinData = this.getBinMainContentItem(collectedBinData);
            // If the bin data has no main content item, the report is returned with only its title
            // section.
            if (MainContentItemOfBinData == null)
            {
                return finalReport;
            }
            // Test Procedure (Para 2.1)
            NineFocusReportHelper.AddProcedureSectionToFirstPage(reportType, ref MainContentItemOfBinData, ref finalReport, NineFocusText.MaintenanceReportProcedure, this._core);

            // Testing committed by section (Para 2.1)
            string userSignaturePath = await GetSignatureFile();
            // The signature and testing-dates section is added only when GetSignatureFile returns
            // a non-empty path; otherwise it is left out without an error.
            if (!string.IsNullOrEmpty(userSignaturePath))
            {
                FinalReportHelper.addSectionWithSignatureAndTestingDatesToFirstPage(reportType, ref finalReport, userSignaturePath);
            }

            // Instrument Information (Para 2.2)
            NineFocusReportHelper.AddInstrumentInformationSectionToMainContent(reportType, ref MainContentItemOfBinData, ref finalReport);

            // Visual Checks and Cleaning Section (Para 3.1)
            NineFocusReportHelper.AddVisualChecksAndCleaningSection(reportType, ref MainContentItemOfBinData, ref finalReport);

            // Verification & Functional Checks Section (Para 3.2)
            NineFocusReportHelper.AddVerificationAndFunctionalChecksSectionIfAvailable(reportType, ref MainContentItemOfBinData, ref finalReport);

            //Sensor Inputs (Para 3.3)
            Section sensorInputsSection = new Section("", "", NineFocusText.SensorInputs, "", null);
            // Records the child count of the new section as a baseline, so the check below can
            // tell whether any helper added tables.
            int noOfChildren = sensorInputsSection.getNoOfChildren();
            NineFocusReportHelper.AddAllSensorResultTablesToSection(reportType, ModuleType.AmmCond, MainContentItemOfBinData, ref sensorInputsSection);
            NineFocusReportHelper.AddAllSensorResultTablesToSection(reportType, ModuleType.SbDesCond, MainContentItemOfBinData, ref sensorInputsSection);
            NineFocusReportHelper.AddAllSensorResultTablesToSection(reportType, ModuleType.AmmPhRedoxIon, MainContentItemOfBinData, ref sensorInputsSection);
            NineFocusReportHelper.AddAllSensorResultTablesToSection(reportType, ModuleType.SbDesPhRedox, MainContentItemOfBinData, ref sensorInputsSection);
            NineFocusReportHelper.AddAllInterfaceTestResultTablesToReportSection(reportType, ModuleType.DoSensorDes, MainContentItemOfBinData, ref sensorInputsSection);
            NineFocusReportHelper.AddAllInterfaceTestResultTablesToReportSection(reportType, ModuleType.Dmm, MainContentItemOfBinData, ref sensorInputsSection);

            // The Sensor Inputs section is added only when at least one of the six module types
            // produced a table, so no empty heading appears. For example, with a baseline of 0 and
            // only DMM results present, the count becomes greater than 0 and the section is added.
            if (sensorInputsSection.getNoOfChildren() > noOfChildren)
            {
                finalReport.addItemToMainContent(sensorInputsSection);
            }

            // Standards and Certification Tools
            Section certificationsSection = new Section("", "", NineFocusText.CertificationTools, "", null);

            // The same baseline technique is used for the certification tools, covering three tool
            // types.
            noOfChildren = certificationsSection.getNoOfChildren();
            NineFocusReportHelper.AddAllCertificationToolsToSection(CertificationToolType.CertifiedDigitalVoltmeter, reportType, MainContentItemOfBinData, ref certificationsSection);
            NineFocusReportHelper.AddAllCertificationToolsToSection(CertificationToolType.MeterCalibrationKit, reportType, MainContentItemOfBinData, ref certificationsSection);
            NineFocusReportHelper.AddAllCertificationToolsToSection(CertificationToolType.SevenConductivityIsfetKit, reportType, MainContentItemOfBinData, ref certificationsSection);

            if (certificationsSection.getNoOfChildren() > noOfChildren)
            {
                // The page break goes at the end of the section added last, so the certification
                // tools start on a new page. The break is inserted only when this section is going
                // to be added.
                FinalReportHelper.addPageBreakAtEndOfLastSectionInMainContent(ref finalReport);
                finalReport.addItemToMainContent(certificationsSection);
            }

            // Workflow remarks
            Section remarksSection = new Section("", "", Text.RemarksTitle, "", null);

            // The same baseline check keeps out a remarks section that would have no entries.
            noOfChildren = remarksSection.getNoOfChildren();
            FinalReportHelper.AddAllWorkflowRemarksToSection(reportType, MainContentItemOfBinData, ref remarksSection, false, "Remarks");

            if (remarksSection.getNoOfChildren() > noOfChildren)
            {
                // The remarks section also starts on a new page, but only if it has content.
                FinalReportHelper.addPageBreakAtEndOfLastSectionInMainContent(ref finalReport);
                finalReport.addItemToMainContent(remarksSection);
            }

            // End of Document
            FinalReportHelper.AddEndOfDocument(finalReport);

            return finalReport;
        }
    }
}
