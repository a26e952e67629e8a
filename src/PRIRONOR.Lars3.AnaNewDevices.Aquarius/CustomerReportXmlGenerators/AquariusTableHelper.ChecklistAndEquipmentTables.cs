/*
 * Builds customer-report tables for Aquarius modules from three kinds of input: a stored result
 * database found by file path, a completed checklist, and the functional test tool record. The
 * result-based methods load the database, cast its first resource to one record type and turn that
 * record's status fields into rows through GetEStatusStringNameForReports. The checklist-based
 * methods match each checklist item's identifier against a fixed set of substrings and write one
 * row per match, showing the name of the checked option. GetTablesForReport and
 * GetTestEquipmentTablesForReport pick a builder by AquariusTest value and return an empty list
 * for any other value. No method here reads a field, so the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    /// <summary>
    /// This class provides methods to build report tables from stored check results, checklists and test equipment data.
    /// </summary>
    public static partial class AquariusTableHelper
    {
        // Eva
        #region Eva
        private static List<ICustomerReportItem> GetReportTablesForGeneratorInterfaceCableTest(string resultFullPath, IModuleData moduleData)
        {
            // Each builder returns a new list holding one table, so callers can concatenate the
            // results with AddRange.
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // The file must hold this record type as its first resource. An empty resources array
            // throws an index exception, and a record of any other type makes the cast throw
            // InvalidCastException.
            CoulGeneratorCableFunctionalTestRecord coulGeneratorCableTestRecord = (CoulGeneratorCableFunctionalTestRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            // This prefix is prepended to both row texts, giving "<prefix>: <text>", so the rows
            // name the electrode interface they refer to.
            string interfaceOneName = AquariusText.GeneratorElectrodeOneInterfacePrefix;

            // The title joins a fixed key with the module serial number, and the same key selects
            // the column set. Changing the key here changes both the title and the columns.
            var tableAqPicClampTest = TableBuilder.createTable("EvaGeneratorInterfaceCableTest " + moduleData.SerialNumber, "", GetReportTableColumns("EvaGeneratorInterfaceCableTest"));
            // Row "1" reports the record's communication status and row "2" its signal check
            // status. Each status is turned into report text by GetEStatusStringNameForReports.
            TableBuilder.addDataRowToTable(tableAqPicClampTest, "1", "", $"{interfaceOneName}: {AquariusText.GeneratorElectrodeSuccessfullyDetected}", GetEStatusStringNameForReports(coulGeneratorCableTestRecord.communication_status));
            TableBuilder.addDataRowToTable(tableAqPicClampTest, "2", "", $"{interfaceOneName}: {AquariusText.GeneratorElectrodeSignalIntegrityTestSuccessful}", GetEStatusStringNameForReports(coulGeneratorCableTestRecord.signal_check_status));
            tables.Add(tableAqPicClampTest);

            return tables;
        }

        private static List<ICustomerReportItem> GetReportTablesForGeneratorElectrodeFunctionalTest(string resultFullPath, IModuleData moduleData)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // This uses the same first-resource loading rule as the cable test. These rows carry
            // no interface prefix, and the second row uses the electrode integrity text rather
            // than the signal-integrity text.
            CoulGeneratorElectrodeTestRecord coulGeneratorElectrodeTestRecord = (CoulGeneratorElectrodeTestRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];

            var tableAqPicClampTest = TableBuilder.createTable("GeneratorElectrodeFunctionalTest " + moduleData.SerialNumber, "", GetReportTableColumns("GeneratorElectrodeFunctionalTest"));
            TableBuilder.addDataRowToTable(tableAqPicClampTest, "1", "", AquariusText.GeneratorElectrodeSuccessfullyDetected, GetEStatusStringNameForReports(coulGeneratorElectrodeTestRecord.communication_status));
            TableBuilder.addDataRowToTable(tableAqPicClampTest, "2", "", AquariusText.GeneratorElectrodeIntegrityTestSuccessful, GetEStatusStringNameForReports(coulGeneratorElectrodeTestRecord.signal_check_status));
            tables.Add(tableAqPicClampTest);

            return tables;
        }
        #endregion

        // D Pump
        #region DPump
        private static List<ICustomerReportItem> GetReportTablesForDPumpV2Test(string resultFullPath, IModuleData moduleData)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // Only overall_status is read from this record, and it feeds the second row.
            LarsDPumpKFTestRecord dPumpTestAdjustmentRecord = (LarsDPumpKFTestRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];

            // The "DPumpCheck" key is shared with the checklist-based GetReportTablesForDPumpTest,
            // so both paths produce the same title form and the same columns.
            var tableDPumpV2Adjustment = TableBuilder.createTable("DPumpCheck " + moduleData.SerialNumber, "", GetReportTableColumns("DPumpCheck"));
            // The detection row is written with AquariusText.Passed directly, without consulting
            // the record.
            TableBuilder.addDataRowToTable(tableDPumpV2Adjustment, "1", "", AquariusText.SolventPumpSuccessfullyDetected, AquariusText.Passed);
            TableBuilder.addDataRowToTable(tableDPumpV2Adjustment, "2", "", AquariusText.FillAndDrainTestSuccessful, GetEStatusStringNameForReports(dPumpTestAdjustmentRecord.overall_status));
            tables.Add(tableDPumpV2Adjustment);

            return tables;
        }
        #endregion

        // Spindle
        #region Spindle
        private static List<ICustomerReportItem> GetReportTablesForSpindleCompensationV2Adjustment(string resultFullPath)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // This method takes no module data, so its table title carries no serial number.
            LarsSpindleCompensationAdjustmentRecord spindleCompensationAdjustmentRecord = (LarsSpindleCompensationAdjustmentRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];

            // The table is titled with the localized Text.Adjustments and uses the "Adjustment"
            // column set. Its single row has an empty row number.
            var tableSpindleCompensationAdjustment = TableBuilder.createTable(Text.Adjustments, "", GetReportTableColumns("Adjustment"));
            TableBuilder.addDataRowToTable(tableSpindleCompensationAdjustment, "", "", AquariusText.SpindleAdjustment, GetEStatusStringNameForReports(spindleCompensationAdjustmentRecord.overall_status));
            tables.Add(tableSpindleCompensationAdjustment);

            return tables;
        }
        #endregion

        // D Drive
        #region D Drive
        private static List<ICustomerReportItem> GetReportTablesForPistonForceV2Adjustment(string resultFullPath)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // This method has the same shape as the spindle adjustment: it loads the first
            // resource, casts it and writes one row from overall_status.
            LarsDDrivePistonForceAdjustmentRecord pistonForceAdjustmentRecord = (LarsDDrivePistonForceAdjustmentRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];

            var tablePistonForceAdjustment = TableBuilder.createTable(Text.Adjustments, "", GetReportTableColumns("Adjustment"));
            TableBuilder.addDataRowToTable(tablePistonForceAdjustment, "", "", AquariusText.PistonForceAdjustment, GetEStatusStringNameForReports(pistonForceAdjustmentRecord.overall_status));
            tables.Add(tablePistonForceAdjustment);

            return tables;
        }
        #endregion



        /// <summary>
        /// We need an overall status for the statuslight which is set green if all three LEDs are okay.
        /// </summary>
        private static EAquariusStatus GetStatusLightTestResult(LarsStatuslightTestRecord statusLightTest)
        {
            // All three LED results must equal eStatus_Passed. For example, red and green Passed
            // with yellow at any other value returns eStatus_Failed, so any status that is not
            // Passed counts as a failure.
            if (statusLightTest.red == EAquariusStatus.eStatus_Passed && statusLightTest.green == EAquariusStatus.eStatus_Passed && statusLightTest.yellow == EAquariusStatus.eStatus_Passed)
            {
                return EAquariusStatus.eStatus_Passed;
            }
            else
            {
                return EAquariusStatus.eStatus_Failed;
            }
        }

        /// <summary>
        /// We need an overall status for the backlight which is set green if all backlight settings are okay
        /// </summary>
        private static EAquariusStatus GetBacklightTestResult(LarsBacklightTestRecord statusLightTest)
        {
            // Each of the three backlight levels (100, 50 and 0) must be eStatus_Passed for the
            // overall result to be Passed. Any other combination returns Failed.
            if (statusLightTest.backlight_100 == EAquariusStatus.eStatus_Passed && statusLightTest.backlight_50 == EAquariusStatus.eStatus_Passed && statusLightTest.backlight_0 == EAquariusStatus.eStatus_Passed)
            {
                return EAquariusStatus.eStatus_Passed;
            }
            else
            {
                return EAquariusStatus.eStatus_Failed;
            }
        }

        public static List<ICustomerReportItem> GetTablesForReport(AquariusTest testType, ISingleModuleChecklist checklistList)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // Only four test types have checklist tables. Any other AquariusTest value falls
            // through and returns an empty list rather than throwing.
            switch (testType)
            {
                case AquariusTest.Terminal:
                    tables.AddRange(GetReportTablesForTerminalTest(checklistList));
                    break;
                case AquariusTest.DDriveFunctionalTest:
                    tables.AddRange(GetReportTablesForDDriveFunctionalTest(checklistList));
                    break;
                case AquariusTest.BuretteFunctionalTest:
                    tables.AddRange(GetReportTablesForBuretteFunctionalTest(checklistList));
                    break;
                case AquariusTest.DPump:
                    tables.AddRange(GetReportTablesForDPumpTest(checklistList));
                    break;
            }

            return tables;
        }

        private static List<ICustomerReportItem> GetReportTablesForTerminalTest(ISingleModuleChecklist checklist)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // The keys are substrings searched for inside each checklist item's Identifier, and
            // the values are the localized row texts. Full identifiers may therefore carry extra
            // prefixes or suffixes.
            Dictionary<string, string> checkListItemsMap = new Dictionary<string, string>
            {
                { "TouchFunctionalityWorks", AquariusText.TouchFunctionalityWorksProperly },
                { "DisplayWorksWithoutErrors", AquariusText.DisplayWorksWithoutErrors },
                { "StatusLightWorks", AquariusText.StatusLightFunctionsProperly },
            };

            // The row numbers are the values in this dictionary, not the position in the
            // checklist, so the table shows 1, 2 and 4 with no 3. Every key in checkListItemsMap
            // must also appear here, or the lookup below throws KeyNotFoundException.
            Dictionary<string, string> checkListRowKeys = new Dictionary<string, string>
            {
                { "TouchFunctionalityWorks", "1" },
                { "DisplayWorksWithoutErrors", "2" },
                { "StatusLightWorks", "4" }
            };

            // The table is created before the loop and added even if no item matches, so an empty
            // checklist still yields one table with no rows.
            var tableEvaTouchTest = TableBuilder.createTable("EvaTerminalTests " + checklist.ModuleData.SerialNumber, "", GetReportTableColumns("EvaTerminalTests"));
            foreach (var item in checklist.Checklist)
            {
                // An item is assigned to the first key its Identifier contains. An identifier
                // containing two keys yields only one row, and items matching no key are skipped.
                // If two items match the same key, that row appears twice.
                string mappedItem = checkListItemsMap.Keys.FirstOrDefault(x => item.Identifier.Contains(x));
                if (mappedItem != null)
                {
                    // Only the first checked option is reported. If no option is checked, the row
                    // shows Text.NA instead of throwing.
                    var checkedItem = item.Options.FirstOrDefault(option => option.IsChecked);
                    TableBuilder.addDataRowToTable(tableEvaTouchTest, checkListRowKeys[mappedItem], "", checkListItemsMap[mappedItem], checkedItem == null ? Text.NA : checkedItem.Name);
                }
            }

            tables.Add(tableEvaTouchTest);

            return tables;
        }

        private static List<ICustomerReportItem> GetReportTablesForDDriveFunctionalTest(ISingleModuleChecklist checklist)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // This map holds a single substring, so only the excessive-noise item is reported. Its
            // row number "2" comes from checkListRowKeys.
            Dictionary<string, string> checkListItemsMap = new Dictionary<string, string>
            {
                { "NoExcessiveNoise", AquariusText.NoExcessiveNoise },
            };

            Dictionary<string, string> checkListRowKeys = new Dictionary<string, string>
            {
                { "NoExcessiveNoise", "2" },
            };

            var tableDDriveTest = TableBuilder.createTable("DDriveCheck " + checklist.ModuleData.SerialNumber, "", GetReportTableColumns("DDriveCheck"));
            foreach (var item in checklist.Checklist)
            {
                // This uses the same substring matching as the terminal table: the first contained
                // key wins, and unmatched items are dropped.
                string mappedItem = checkListItemsMap.Keys.FirstOrDefault(x => item.Identifier.Contains(x));
                if (mappedItem != null)
                {
                    var checkedItem = item.Options.FirstOrDefault(option => option.IsChecked);
                    TableBuilder.addDataRowToTable(tableDDriveTest, checkListRowKeys[mappedItem], "", checkListItemsMap[mappedItem], checkedItem == null ? Text.NA : checkedItem.Name);
                }
            }

            tables.Add(tableDDriveTest);

            return tables;
        }

        private static List<ICustomerReportItem> GetReportTablesForBuretteFunctionalTest(ISingleModuleChecklist checklist)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // Both keys must stay in step with checkListRowKeys below, which numbers the leakage
            // row "2" and the valve row "3".
            Dictionary<string, string> checkListItemsMap = new Dictionary<string, string>
            {
                { "LeakageTestSuccessful", AquariusText.LeakageTestSuccessfulRowTitle },
                { "ValveTestSuccessful", AquariusText.ValveTestSuccessfulRowTitle },
            };

            Dictionary<string, string> checkListRowKeys = new Dictionary<string, string>
            {
                { "LeakageTestSuccessful", "2" },
                { "ValveTestSuccessful", "3" }
            };

            var tableDBuretteFunctionalTest = TableBuilder.createTable("DBuretteCheck " + checklist.ModuleData.SerialNumber, "", GetReportTableColumns("DBuretteCheck"));
            foreach (var item in checklist.Checklist)
            {
                // An identifier containing both "LeakageTestSuccessful" and "ValveTestSuccessful"
                // is matched only by the first key in enumeration order.
                string mappedItem = checkListItemsMap.Keys.FirstOrDefault(x => item.Identifier.Contains(x));
                if (mappedItem != null)
                {
                    var checkedItem = item.Options.FirstOrDefault(option => option.IsChecked);
                    TableBuilder.addDataRowToTable(tableDBuretteFunctionalTest, checkListRowKeys[mappedItem], "", checkListItemsMap[mappedItem], checkedItem == null ? Text.NA : checkedItem.Name);
                }
            }

            tables.Add(tableDBuretteFunctionalTest);

            return tables;
        }

        private static List<ICustomerReportItem> GetReportTablesForDPumpTest(ISingleModuleChecklist checklist)
        {
            List<ICustomerReportItem> tables = new List<ICustomerReportItem>();

            // The one row reuses the fill-and-drain text that GetReportTablesForDPumpV2Test uses,
            // but here the value comes from the checked option instead of a stored status.
            Dictionary<string, string> checkListItemsMap = new Dictionary<string, string>
            {
                { "FillAndDrainTestSuccessful", AquariusText.FillAndDrainTestSuccessful },
            };

            Dictionary<string, string> checkListRowKeys = new Dictionary<string, string>
            {
                { "FillAndDrainTestSuccessful", "2" },
            };

            var tableDPumpTest = TableBuilder.createTable("DPumpCheck " + checklist.ModuleData.SerialNumber, "", GetReportTableColumns("DPumpCheck"));
            foreach (var item in checklist.Checklist)
            {
                string mappedItem = checkListItemsMap.Keys.FirstOrDefault(x => item.Identifier.Contains(x));
                if (mappedItem != null)
                {
                    var checkedItem = item.Options.FirstOrDefault(option => option.IsChecked);
                    // The row shows the checked option's name as entered in the checklist, not a
                    // status converted by GetEStatusStringNameForReports.
                    TableBuilder.addDataRowToTable(tableDPumpTest, checkListRowKeys[mappedItem], "", checkListItemsMap[mappedItem], checkedItem == null ? Text.NA : checkedItem.Name);
                }
            }

            tables.Add(tableDPumpTest);

            return tables;
        }

        public static List<ICustomerReportItem> GetTestEquipmentTablesForReport(AquariusTest testType, IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var tables = new List<ICustomerReportItem>();

            // A null tool list yields an empty list, so callers can always AddRange the result.
            if (functionalTestToolDataList == null)
            {
                return tables;
            }

            // Only three test types report test equipment. Any other value returns the empty list.
            switch (testType)
            {
                case AquariusTest.PistonStroke:
                    tables.AddRange(GetTestEquipmentTableForMicrometerAdapter(functionalTestToolDataList));
                    break;
                case AquariusTest.PistonHomePositionAdjustment:
                    tables.AddRange(GetTestEquipmentTableForHomePositionTool(functionalTestToolDataList));
                    break;
                case AquariusTest.SensorFunctional:
                    tables.AddRange(GetTestEquipmentTableForResistorAdapterBox(functionalTestToolDataList));
                    break;
            }

            return tables;
        }

        private static List<ICustomerReportItem> GetTestEquipmentTableForMicrometerAdapter(IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var tables = new List<ICustomerReportItem>();

            if (functionalTestToolDataList != null)
            {
                // The serial number of the tool comes from the functional test tool input record
                // and appears in both the title and the second row.
                FunctionalTestToolDataInputRecord FunctionalTestToolDataInputRecord = functionalTestToolDataList.GetFunctionalTestToolDataInputRecord();

                // The title is "MicrometerAdapter " followed by the adapter serial. Empty strings
                // are passed for the remaining arguments instead of a GetReportTableColumns
                // result.
                var evaMicrometerAdapterTable = TableBuilder.createTable($"MicrometerAdapter {FunctionalTestToolDataInputRecord.MicrometerAdapter}", "", "", "");
                // The first row names the equipment type and the second gives its serial number,
                // both with colon-suffixed labels.
                TableBuilder.addDataRowToTable(evaMicrometerAdapterTable, "", "", AquariusText.TestEquipmentType + ":", AquariusText.MicrometerAdapter);
                TableBuilder.addDataRowToTable(evaMicrometerAdapterTable, "", "", AquariusText.SerialNumber + ":", FunctionalTestToolDataInputRecord.MicrometerAdapter);
                tables.Add(evaMicrometerAdapterTable);
            }

            return tables;
        }

        private static List<ICustomerReportItem> GetTestEquipmentTableForHomePositionTool(IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var tables = new List<ICustomerReportItem>();

            if (functionalTestToolDataList != null)
            {
                FunctionalTestToolDataInputRecord FunctionalTestToolDataInputRecord = functionalTestToolDataList.GetFunctionalTestToolDataInputRecord();

                // This follows the micrometer adapter table, but reads HomePositionAdjustmentTool
                // for both the title suffix and the serial row.
                var evaHomePositionToolTable = TableBuilder.createTable($"HomePositionTool {FunctionalTestToolDataInputRecord.HomePositionAdjustmentTool}", "", "", "");
                // The type row shows the localized home position tool name, so the table reads as
                // a label/value pair like the micrometer table.
                TableBuilder.addDataRowToTable(evaHomePositionToolTable, "", "", AquariusText.TestEquipmentType + ":", AquariusText.HomePositionTool);
                TableBuilder.addDataRowToTable(evaHomePositionToolTable, "", "", AquariusText.SerialNumber + ":", FunctionalTestToolDataInputRecord.HomePositionAdjustmentTool);
                tables.Add(evaHomePositionToolTable);
            }

            return tables;
        }
    }
}
