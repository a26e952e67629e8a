/*
 * Builds the functional-test customer report for Cellula devices. Initialize must run first: it
 * fixes the report type and the XML root settings and registers serializers, and
 * AssembleFinalReport later lays out the final document from the collected bin data. Only
 * TypeOfReport.FunctionalTests is accepted, and any other type leaves the creator uninitialized.
 * Assembly fills the first page (title, procedure, signature and testing dates) and then the main
 * page (instrument information, functional tests, remarks), reading its sections from the single
 * main content item of the collected data.
 */
using System;

using PRIRONOR.Lars3.DSM.Arm.V1;
using System.Threading.Tasks;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.ReportHelper;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.FunctionalTestReport
{
    public class FunctionalTestReportReportCreator : WorkflowProCustomerReportCreator
    {
        public FunctionalTestReportReportCreator(ICore core, IArmService armService) : base(core, armService)
        {
        }
        public override CustomerReportFunctions.Interfaces.ICustomerReport Initialize(TypeOfReport reportType)
        {
            // Reset runs before the type check, so even a rejected type leaves the creator in its
            // reset state.
            base.Reset();

            if (TypeOfReport.FunctionalTests == reportType)
            {               
                // _ReportType must be set before SetUpSerializerDictionary is called below,
                // because that override tests this field rather than its argument.
                _ReportType = reportType;
                _XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                _XMLRootNoteName = "Report";
                _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation = "INPUT_CytoDirectFunctionalTest.xsd";
                _XMLRootNoteAttributeReportType = "CytoDirectFunctionalTest";
                _XMLEpilogue = null;
                Logger.Debug("Info: WorkflowProCustomerReportCreator has been initialized");
                SetUpSerializerDictionary(_ReportType);
                return new CustomerReportFunctions.CustomerReport();
            }
            else
            {
                Logger.Error("Error: Report Type is not supported, ReportCreator has not been initialized");
                // Callers get null, not an empty report, for any unsupported type.
                return null;
            }
        }

        protected override void SetUpSerializerDictionary(TypeOfReport reportType)
        {
            // Checks the field set by Initialize; the parameter is only passed on to the base.
            if (TypeOfReport.FunctionalTests == _ReportType)
            {
                base.SetUpSerializerDictionary(reportType);
                // Registers XMLSerializer under "BinSection" in addition to whatever the base
                // registers.
                _SerializerDictionary.Add("BinSection", new CustomerReportGenerators.StdSerializer.XMLSerializer());
            }
            else
            {
                Logger.Error("Error: Report Type is not supported, no serializer has been added");
            }
        }

        public override CustomerReportFunctions.Interfaces.ICustomerReport GetNewCustomerReportForFinalFile(TypeOfReport reportType)
        {
            return new CustomerReportFunctions.CustomerReport();
        }

        async public override Task<CustomerReportFunctions.Interfaces.ICustomerReport> AssembleFinalReport(TypeOfReport reportType, CustomerReportFunctions.Interfaces.ICustomerReport collectedBinData, 
                                                                                                                                   CustomerReportFunctions.Interfaces.ICustomerReport finalReport)
        {                      
            FinalReportHelper.addReportTitleSectionToFirstPage(reportType, ref finalReport, CellulaText.FunctionalTestReportTitle);
            
            // Get the main content item
            var MainContentItem = getBinMainContentItem(collectedBinData);
            // Without a main content item the returned report holds only the title section.
            if (MainContentItem == null) return finalReport;

            CellulaReportHelper.addProcedureSectionToFirstPage(reportType, ref MainContentItem, ref finalReport, CellulaText.FunctionalTestReportProcedure, _core);
            
            var signatureFile = await GetSignatureFile();
            FinalReportHelper.addSectionWithSignatureAndTestingDatesToFirstPage(reportType, ref finalReport, signatureFile);

            CellulaReportHelper.addSectionInstrumentInformationToMainPage(ref finalReport, _core);
            // The page break is placed after the instrument information and before the functional
            // tests section.
            FinalReportHelper.addPageBreakAtEndOfLastSectionInMainContent(ref finalReport);

            CellulaReportHelper.addFunctionalTestsSectionToMainPage(ref MainContentItem, ref finalReport);
            // The remarks are looked up under the CreateReportActivity ID string.
            FinalReportHelper.AddSectionRemarksToMainPage(ref MainContentItem, ref finalReport, "IReportActivity::PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport.CreateReportActivity");
    
            return finalReport;
        }
    }
}
