/*
 * Report for burette calibration built on AquariusBaseReport, with most report parts switched off.
 * It has no summary section, an empty front-page title and procedure text, no merged
 * as-found/as-left sections and an empty section before remarks. Output goes through
 * AquariusFunctionalTestsReportXmlGenerator, and modules are created as BuretteCalibrationModule.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public class BuretteCalibrationReport : AquariusBaseReport
    {
        protected override bool HasSummarySection
        {
            get { return false; }
        }

        protected override string FrontPageTitle
        {
            get { return string.Empty; }
        }

        protected override string ProcedureText
        {
            get { return string.Empty; }
        }

        public BuretteCalibrationReport(ICustomerReport customerReport, string deviceName = "")
            : base(customerReport, deviceName)
        {
        }

        /// <summary>
        /// Both index dictionaries are ignored and a new empty list is returned, so no merged
        /// as-found/as-left sections are added.
        /// </summary>
        protected override List<Section> GetMergedAsFoundAsLeftSections(ICustomerReportItem content, Dictionary<object, int> lastAsFoundIndex, Dictionary<object, int> lastAsLeftIndex)
        {
            return new List<Section>();
        }

        /// <summary>
        /// startIndexOfSection is not used, and the returned section is built from two empty
        /// strings.
        /// </summary>
        protected override Section CreateSectionBeforeRemarks(int startIndexOfSection)
        {
            return new Section(string.Empty, string.Empty);
        }

        /// <summary>
        /// Uses the functional tests XML generator rather than a generator made for this report.
        /// </summary>
        protected override XmlGenerator GetXmlGenerator(string filename, ICustomerReport inReport)
        {
            return new AquariusFunctionalTestsReportXmlGenerator(filename, inReport);
        }

        protected override IAquariusModule GetAquariusModule(PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
        {
            return new Workflow.Burette.DefineModules.Data.BuretteCalibrationModule(moduleType, modelName, serialNumber, softwareVersion);
        }
    }
}
