/*
 * Builds the preventive maintenance customer report and supports only the CytoDirectMaintenance
 * report type. Initialize sets the XML prologue and root attributes, registers the serializers and
 * returns an empty report. AssembleFinalReport then adds sections to the final report in a fixed
 * order: title, procedure, signature and testing dates, summary, instrument information, visual
 * checks and cleaning, functional tests, remarks. If the collected bin data has no main content
 * item, the report ends after the title.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.ReportHelper;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.PreventiveMaintenance
{
    public class PreventiveMaintenanceReportCreator : WorkflowProCustomerReportCreator
    {
        #region Constructors/Destructors

        public PreventiveMaintenanceReportCreator(ICore core, IArmService armService)
            : base(core, armService)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null for any report type other than CytoDirectMaintenance, so callers must check
        /// the result before using it.
        /// </summary>
        public override ICustomerReport Initialize(TypeOfReport reportType)
        {
            // Runs before the fields below are assigned, so Reset cannot undo the values set for
            // this report type.
            base.Reset();
            if (TypeOfReport.CytoDirectMaintenance == reportType)
            {
                _ReportType = reportType;
                _XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                _XMLRootNoteName = "Report";
                _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation = "INPUT_CytoDirectMaintenance.xsd";
                _XMLRootNoteAttributeReportType = "CytoDirectMaintenance";
                _XMLEpilogue = null;
                Logger.Debug("Info: WorkflowProCustomerReportCreator has been initialized");
                // The override tests the _ReportType field rather than its argument, so the
                // assignment above must come first.
                SetUpSerializerDictionary(_ReportType);
                return new CustomerReport();
            }

            Logger.Error("Error: Report Type is not supported, ReportCreator has not been initialized");
            return null;
        }

        protected override void SetUpSerializerDictionary(TypeOfReport reportType)
        {
            // The check uses the stored _ReportType, which Initialize sets, while the argument is
            // only passed on to the base setup.
            if (TypeOfReport.CytoDirectMaintenance == _ReportType)
            {
                base.SetUpSerializerDictionary(reportType);
                // Adds the BinSection serializer after the base entries have been set up.
                _SerializerDictionary.Add("BinSection", new XMLSerializer());
            }
            else
            {
                Logger.Error("Error: Report Type is not supported, no serializer has been added");
            }
        }

        /// <summary>
        /// Returns a new empty report whatever the report type.
        /// </summary>
        public override ICustomerReport GetNewCustomerReportForFinalFile(TypeOfReport reportType)
        {
            return new CustomerReport();
        }

        public override async Task<ICustomerReport> AssembleFinalReport(TypeOfReport reportType, ICustomerReport collectedBinData, ICustomerReport finalReport)
        {
            // The title is added before the content check, so even a report with no bin content
            // keeps its title.
            FinalReportHelper.addReportTitleSectionToFirstPage(reportType, ref finalReport, CellulaText.MaintenanceReportTitle);

            var MainContentItem = getBinMainContentItem(collectedBinData);
            // No main content item means no section below can be filled, so the report is returned
            // with only its title.
            if (MainContentItem == null)
            {
                return finalReport;
            }

            CellulaReportHelper.addProcedureSectionToFirstPage(reportType, ref MainContentItem, ref finalReport, CellulaText.MaintenanceReportProcedure, _core);

            // Timestamps/Signature
            var signature = await GetSignatureFile();
            // Waits for the signature file before adding it, so this section follows the procedure
            // section.
            FinalReportHelper.addSectionWithSignatureAndTestingDatesToFirstPage(reportType, ref finalReport, signature);

            addSectionSummaryToMainPage(reportType, ref MainContentItem, ref finalReport);

            CellulaReportHelper.addSectionInstrumentInformationToMainPage(ref finalReport, _core);

            // These keys select the visual checks and cleaning activity data inside the collected
            // bin content.
            FinalReportHelper.addStdVisualChecksAndCleaningSectionToMainContent(ref MainContentItem, ref finalReport, "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.VisualChecks.VisualChecksActivity::Visual checks", "ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.Cleaning.CleaningActivity::Cleaning");

            CellulaReportHelper.addFunctionalTestsSectionToMainPage(ref MainContentItem, ref finalReport);

            // The remarks come from the standard create-report activity, and this section is added
            // last.
            FinalReportHelper.AddSectionRemarksToMainPage(ref MainContentItem, ref finalReport, "IReportActivity::PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport.CreateReportActivity");

            return finalReport;
        }

        protected virtual void addSectionSummaryToMainPage(TypeOfReport reportType, ref ICustomerReportItem BinParent, ref ICustomerReport finalReport)
        {
            List<string> TableForSummaryPageContent = new List<string>();
            TableForSummaryPageContent.Add(CellulaText.Visualchecks);
            TableForSummaryPageContent.Add(CellulaText.CleaningActivityName);
            TableForSummaryPageContent.Add(CellulaText.Functionalchecks);

            List<string> Chapters = new List<string>();
            Chapters.Add("ChapterBasePro::PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter.SingleActivityChapter::Visual checks");
            Chapters.Add("ChapterBasePro::PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter.SingleActivityChapter::Cleaning");
            Chapters.Add("ChapterBasePro::PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.Chapter.FunctionalTestsChapter::Functional tests");

            // Both lists are built in the same order, so each summary label is at the same index
            // as its chapter key: visual checks, then cleaning, then functional tests.
            FinalReportHelper.addSectionSummaryToMainPage(NamedTableType.ThreeColumnTable, ref BinParent, ref finalReport, TableForSummaryPageContent, Chapters);
        }

        #endregion
    }
}
