using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.FunctionalChecks;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.DiagnosticsTests;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.InterfaceTests;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using Text = PRIRONOR.Lars3.Properties.Text;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.ReportHelper
{
    /// <summary>
    /// The Cellula sections of the final reports: the procedure with the service dates, the
    /// instrument information the home activity read from the device, and the results of the
    /// functional tests chapter.
    /// </summary>
    public static class CellulaReportHelper
    {
        private const string CreateReportActivityId = "IReportActivity::PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport.CreateReportActivity";

        /// <summary>
        /// Adds the procedure with the testing dates: the next service date set in the create report
        /// activity, else the one the device holds; the last service date is the one the device holds.
        /// </summary>
        public static void addProcedureSectionToFirstPage(TypeOfReport reportType, ref ICustomerReportItem binParent, ref ICustomerReport finalReport, string procedureText, ICore core)
        {
            if (binParent == null || finalReport == null)
            {
                throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }

            string nextServiceDate = BinReportReader.GetLastBinSelectionWithIDStartsWith(CreateReportActivityId, binParent)?.GetValueAsString("NextServiceDate");
            string lastServiceDate = null;
            var statusAndStatistics = GetAdditionalInfo<StatusAndStatistics>(core, "StatusAndStatistics");
            if (statusAndStatistics != null)
            {
                lastServiceDate = ToReportDate(statusAndStatistics.LastServiceDateProperty.CurrentValue);
                nextServiceDate = nextServiceDate ?? ToReportDate(statusAndStatistics.NextServiceDateProperty.CurrentValue);
            }

            FinalReportHelper.addProcedureSectionToFirstPage(reportType, ref finalReport, procedureText.Replace("\"", "&quot;"), lastServiceDate, nextServiceDate);
        }

        /// <summary>
        /// Adds the modules of the instrument (name, serial number, software and hardware version)
        /// as the home activity read them; without them the section is left out.
        /// </summary>
        public static void addSectionInstrumentInformationToMainPage(ref ICustomerReport finalReport, ICore core)
        {
            var instrumentInfo = GetAdditionalInfo<IInstrumentInfo>(core, "InstrumentInfo");
            if (instrumentInfo == null)
            {
                return;
            }

            ICustomerReportItem section = new Section("", "", Text.InstrumentInformation, "");
            ICustomerReportItem table = NamedTableCreator.NamedTable(NamedTableType.FourColumnTable, instrumentInfo.Type, "",
                Text.Module, Text.SerialNumber, Text.SoftwareVersion, CellulaText.HardwareVersion);
            foreach (var module in instrumentInfo.ModuleInfos)
            {
                ICustomerReportItem row = NamedRowCreator.NamedRow(NamedRowType.FourColumnRow, "", "",
                    module.Name, module.SerialNumber, module.SoftwareVersion, module.HardwareVersion);
                table.addChild(ref row);
            }
            section.addChild(ref table);
            finalReport.addItemToMainContent(section);
        }

        /// <summary>
        /// Adds one table per activity of the functional tests chapter that ran (interface tests,
        /// diagnostics tests, operational checks): each test with the option chosen for it.
        /// </summary>
        public static void addFunctionalTestsSectionToMainPage(ref ICustomerReportItem binParent, ref ICustomerReport finalReport)
        {
            ICustomerReportItem section = new Section("", "", CellulaText.FunctionalTestsTitle, "");
            foreach (var activityType in new[] { typeof(InterfaceTestsActivity), typeof(DiagnosticsActivity), typeof(FunctionalChecksActivity) })
            {
                var binSection = BinReportReader.GetLastBinSelectionWithIDStartsWith("ChecklistReportActivity::" + activityType.FullName, binParent);
                if (binSection == null)
                {
                    continue;
                }

                // The tests are named by the item identifiers; the text key only tells whether a
                // test is mandatory.
                binSection.ReplaceValue("TableColumnLabel_1", WorkflowBaseText.Check, EValueType.String);
                binSection.ReplaceValue("TableColumnLabel_2", WorkflowBaseText.Result, EValueType.String);
                binSection.ReplaceValue("TableColumnMappingKey_1", ChecklistReportActivity.ChecklistColumnKey_Identifier, EValueType.String);
                binSection.ReplaceValue("TableColumnMappingKey_2", ChecklistReportActivity.ChecklistColumnKey_Option, EValueType.String);
                var table = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(binSection, NamedTableType.TwoColumnTable);
                if (table != null)
                {
                    section.addChild(ref table);
                }
            }
            finalReport.addItemToMainContent(section);
        }

        private static T GetAdditionalInfo<T>(ICore core, string key) where T : class
        {
            IEnumerable<Dictionary<string, object>> dictionaries = core?.Context?.AdditionalInfoDictionaries?.GetAdditionalInfoDictionaries();
            return (dictionaries ?? Enumerable.Empty<Dictionary<string, object>>())
                .Select(d => d.TryGetValue(key, out var value) ? value as T : null)
                .FirstOrDefault(v => v != null);
        }

        private static string ToReportDate(string value)
        {
            return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date) ? date.ToString("yyyy-MM-dd") : null;
        }
    }
}
