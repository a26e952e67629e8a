/*
 * Builds the performance-verification certificate for Cellula devices. Initialize sets the report
 * type, the XML root settings and the serializers, and AssembleFinalReport later turns the
 * collected bin data into the final document. Only TypeOfReport.PerformanceVerification is
 * supported: Initialize returns null and AssembleFinalReport throws for any other type. The main
 * page gets two sections read from the same "Test with PVK test slides" bin section, where result
 * entries become four-column tables and data entries become two-column tables. Both sections walk
 * their entries with a cursor, passing the previously found section back to the reader to get the
 * next one until it returns null.
 */
using System;

using PRIRONOR.Lars3.DSM.Arm.V1;
using System.Threading.Tasks;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.ReportHelper;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.PerformanceVerification
{
    public class PerformanceVerificationReportCreator : WorkflowProCustomerReportCreator
    {
        public PerformanceVerificationReportCreator(ICore core, IArmService armService) : base(core, armService)
        {
        }
        public override CustomerReportFunctions.Interfaces.ICustomerReport Initialize(TypeOfReport reportType)
        {
            // Reset is called for whatever type is passed, before the check.
            base.Reset();

            if (TypeOfReport.PerformanceVerification == reportType)
            {
                // Must be set before SetUpSerializerDictionary, which tests this field rather than
                // its parameter.
                _ReportType = reportType;
                _XMLPrologue = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                _XMLRootNoteName = "Report";
                _XMLRootNoteAttributeXmlnsXsiNoNamespaceSchemaLocation = "INPUT_CytoDirectPerformanceVerification.xsd";
                _XMLRootNoteAttributeReportType = "CytoDirectPerformanceVerification";
                _XMLEpilogue = null;
                Logger.Debug("Info: WorkflowProCustomerReportCreator has been initialized");
                SetUpSerializerDictionary(_ReportType);
                return new CustomerReportFunctions.CustomerReport();
            }
            else
            {
                Logger.Error("Error: Report Type is not supported, ReportCreator has not been initialized");
                // Null tells the caller the type is unsupported.
                return null;
            }
        }

        protected override void SetUpSerializerDictionary(TypeOfReport reportType)
        {
            if (TypeOfReport.PerformanceVerification == _ReportType)
            {
                base.SetUpSerializerDictionary(reportType);
                // This creator registers XMLProSerializer for "BinSection", added after the base
                // entries.
                _SerializerDictionary.Add("BinSection", new CustomerReportGenerators.StdSerializer.XMLProSerializer());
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

        async public override Task<CustomerReportFunctions.Interfaces.ICustomerReport> AssembleFinalReport(TypeOfReport reportType, CustomerReportFunctions.Interfaces.ICustomerReport collectedBinData, CustomerReportFunctions.Interfaces.ICustomerReport finalReport)
        {
            // Unlike the functional-test creator, a wrong type here throws instead of only
            // logging.
            if (TypeOfReport.PerformanceVerification != reportType)
                throw new NotImplementedException();

            FinalReportHelper.addReportTitleSectionToFirstPage(reportType, ref finalReport, CellulaText.PerformanceVerificationCertificateTitle);
            
            // The signature and testing dates are added before the main content check, so a report
            // with no main content item still carries the title and the signature.
            var signatureFile = await GetSignatureFile();
            FinalReportHelper.addSectionWithSignatureAndTestingDatesToFirstPage(reportType, ref finalReport, signatureFile);

            // Get the main content item
            var MainContentItem = getBinMainContentItem(collectedBinData);
            // Missing main content ends assembly with only the first-page title and signature
            // sections.
            if (MainContentItem == null) return finalReport;

            CellulaReportHelper.addProcedureSectionToFirstPage(reportType, ref MainContentItem, ref finalReport, CellulaText.PerformanceVerificationReportProcedure, _core);
            CellulaReportHelper.addSectionInstrumentInformationToMainPage(ref finalReport, _core);
            // The slide results section comes before the equipment section, and both read the same
            // parent bin section.
            addTestsWithPvkTestSlidesSectionToMainPage(ref MainContentItem, ref finalReport);
            addPVKTestEquipmentSectionToMainPage(ref MainContentItem, ref finalReport);
            FinalReportHelper.AddSectionRemarksToMainPage(ref MainContentItem, ref finalReport, "IReportActivity::PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport.CreateReportActivity");

            return finalReport;
        }

        private void addTestsWithPvkTestSlidesSectionToMainPage(ref CustomerReportFunctions.Interfaces.ICustomerReportItem mainContentItem, ref CustomerReportFunctions.Interfaces.ICustomerReport finalReport)
        {
            // The section is built even if nothing is found and is always appended to the main
            // content, so the heading appears without tables when the parent section or its
            // results are missing.
            var mainSection = new CustomerReportFunctions.CustomerReportItems.Section("", "", CellulaText.TestWithPvkTestSlides, "");

            var looseSection = BinReportReader.GetNextBinSelectionWithID("ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides.TestWithSlidesActivity::Test with PVK test slides",mainContentItem, null);
            if(looseSection != null)
            {
                // Passing null starts the search at the first entry whose ID begins with the
                // Result prefix.
                var resultSet = getNextPvkTestResultSet(looseSection, null);
                while (resultSet != null)
                {
                    CustomerReportFunctions.Interfaces.ICustomerReportItem ItemToAdd = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(resultSet, CustomerReportFunctions.CustomerReportItems.NamedTableType.FourColumnTable);
                    // Entries the converter cannot turn into a table are skipped, but the walk
                    // still continues from them.
                    if (ItemToAdd != null)
                    {                       
                        mainSection.addChild(ref ItemToAdd);
                    }

                    // The current entry is the cursor for the next lookup, and the loop ends when
                    // the reader returns null.
                    resultSet = getNextPvkTestResultSet(looseSection, resultSet);
                }
            }

            finalReport.addItemToMainContent(mainSection);
        }

        /// <summary>
        /// Asks the reader for the entry after lastResultSet (or the first one, when it is null)
        /// within ParentItem whose ID starts with the "::Result" prefix.
        /// </summary>
        private BinSection getNextPvkTestResultSet(BinSection ParentItem, BinSection lastResultSet)
        {           
            return BinReportReader.GetNextBinSelectionWithIDStartsWith("ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides.TestWithSlidesActivity::Test with PVK test slides::Result",
                                                                       ParentItem, lastResultSet);
        }

        private void addPVKTestEquipmentSectionToMainPage(ref CustomerReportFunctions.Interfaces.ICustomerReportItem mainContentItem, ref CustomerReportFunctions.Interfaces.ICustomerReport finalReport)
        {
            // The heading is a literal string, unlike the other section titles, which come from
            // CellulaText.
            var mainSection = new CustomerReportFunctions.CustomerReportItems.Section("", "", "Test Equipment", "");

            // This is the same lookup as in the slide results section, so the same parent section
            // is found again.
            var looseSection = BinReportReader.GetNextBinSelectionWithID("ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides.TestWithSlidesActivity::Test with PVK test slides", mainContentItem, null);       
            if (looseSection != null)
            {
                var dataSet = getNextPvkTestDataSet(looseSection, null);
                while(dataSet != null)
                {
                    // Data entries are shown as two-column tables, while results use four-column
                    // ones.
                    CustomerReportFunctions.Interfaces.ICustomerReportItem ItemToAdd = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(dataSet, CustomerReportFunctions.CustomerReportItems.NamedTableType.TwoColumnTable);
                    if (ItemToAdd != null)
                    {
                        mainSection.addChild(ref ItemToAdd);
                    }

                    dataSet = getNextPvkTestDataSet(looseSection, dataSet);
                }   
            }

            finalReport.addItemToMainContent(mainSection);
        }

        /// <summary>
        /// Same cursor lookup as getNextPvkTestResultSet, but for IDs that start with the "::Data"
        /// prefix.
        /// </summary>
        private BinSection getNextPvkTestDataSet(BinSection ParentItem, BinSection lastDataSet)
        {
            return BinReportReader.GetNextBinSelectionWithIDStartsWith("ChecklistReportActivity::PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides.TestWithSlidesActivity::Test with PVK test slides::Data",
                                                                       ParentItem, lastDataSet);
        }
    }
}
