/*
 * Turns stored module test results into customer report tables. Each builder loads a result
 * database from the given path with PdkDbUtility.LoadPdkDb and casts its first resource to the
 * record type of that test. It then fills a table created with TableBuilder, whose first argument
 * is a prefix plus the module serial number, with numbered rows. Each row pairs an AquariusText
 * label with a status name from GetEStatusStringNameForReports. The force, stroke and sensor
 * functional builders also append an equipment table whose name and serial come from the
 * functional test tool input record when a tool list is passed, and stay empty strings otherwise.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public static partial class AquariusTableHelper
    {
        #region Customer Report Functions

        /// <summary>
        /// Builds a one-row DDriveCheck table reporting whether the burette drive was detected,
        /// using the overall status of a pusher position movement record.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForMovePistonTest(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            // Only the first resource is read. If it is a different record type, the cast throws
            // InvalidCastException, so the file at resultFullPath must hold a result of this test.
            var mainResult = (LarsDDrivePusherPositionMovementRecord)resultDb.resources[0];

            var table = TableBuilder.createTable("DDriveCheck " + moduleData.SerialNumber, "", GetReportTableColumns("DDriveCheck"));
            // Row numbers are fixed per check rather than counted. The DDriveCheck builders in
            // this file use 1 for drive detection, 3 for the lock mechanism, 4 for RFID detection
            // and 5 for piston force.
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.BuretteDriveSuccessfullyDetected, GetEStatusStringNameForReports(mainResult.overall_status));

            reportItems.Add(table);
            return reportItems;
        }

        /// <summary>
        /// Builds the DDriveCheck table for the first RFID test variant, which reports both RFID
        /// detection and the lock mechanism from one record.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForDDriveRfidV1Test(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDDriveBuretteRfidTestRecord)resultDb.resources[0];

            // Reuses GetReportTablesForDDriveRfidTest, which loads the same file a second time,
            // and picks its table by item id. The resulting table holds row 4 first and then row
            // 3, in that insertion order.
            var dDriveCheckTable = GetReportTablesForDDriveRfidTest(resultFullPath, moduleData).FirstOrDefault(x => x.getItemId() == "DDriveCheck " + moduleData.SerialNumber);
            // When no item carries the expected id, the method returns an empty list instead of a
            // table.
            if (dDriveCheckTable != null)
            {
                // Rows 3 and 4 both read overall_status from the same record, so both show the
                // same status.
                TableBuilder.addDataRowToTable(dDriveCheckTable, "3", "", AquariusText.BuretteLockMechanismWorks, GetEStatusStringNameForReports(mainResult.overall_status));
                reportItems.Add(dDriveCheckTable);
            }

            return reportItems;
        }

        /// <summary>
        /// Builds a one-row DDriveCheck table with row 4, RFID detection of the burette.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForDDriveRfidTest(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDDriveBuretteRfidTestRecord)resultDb.resources[0];

            var table = TableBuilder.createTable("DDriveCheck " + moduleData.SerialNumber, "", GetReportTableColumns("DDriveCheck"));
            TableBuilder.addDataRowToTable(table, "4", "", AquariusText.RfidReaderSuccessfullyDetectsBurette, GetEStatusStringNameForReports(mainResult.overall_status));

            reportItems.Add(table);
            return reportItems;
        }

        /// <summary>
        /// Returns two tables: the DDriveCheck row 5 for piston force, and a label/value table
        /// describing the force test tool.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForPistonForceTest(string resultFullPath, IModuleData moduleData, IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDDrivePistonForceTestRecord)resultDb.resources[0];

            var ddriveCheckTable = TableBuilder.createTable("DDriveCheck " + moduleData.SerialNumber, "", GetReportTableColumns("DDriveCheck"));
            TableBuilder.addDataRowToTable(ddriveCheckTable, "5", "", AquariusText.PistonForceTestSuccessful, GetEStatusStringNameForReports(mainResult.overall_status));

            reportItems.Add(ddriveCheckTable);

            var forceTestToolSnr = string.Empty;
            // Without a tool list, the serial stays empty. The equipment table then gets the id
            // "ForceTestTool " with a trailing space, and its serial row is blank.
            if (functionalTestToolDataList != null)
            {
                var functionalTestToolInputRecord = functionalTestToolDataList.GetFunctionalTestToolDataInputRecord();
                forceTestToolSnr = functionalTestToolInputRecord.PistonForceTool;
            }

            // Passing empty strings instead of GetReportTableColumns gives an equipment table with
            // no named columns. Its rows are plain label/value pairs.
            var forceTestToolTable = TableBuilder.createTable("ForceTestTool " + forceTestToolSnr, "", "", "");
            TableBuilder.addDataRowToTable(forceTestToolTable, "", "", AquariusText.TestEquipmentType + ":", AquariusText.ForceTestTool);
            TableBuilder.addDataRowToTable(forceTestToolTable, "", "", AquariusText.SerialNumber + ":", forceTestToolSnr);
            reportItems.Add(forceTestToolTable);

            return reportItems;
        }

        /// <summary>
        /// Returns a stroke table with one row per stored sub result, followed by a micrometer
        /// equipment table.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForPistonStrokeTest(string resultFullPath, IModuleData moduleData, IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDDrivePistonStrokeTestRecord)resultDb.resources[0];

            var dDrivePistonStrokeTestTable = TableBuilder.createTable("DDrivePistonStroke " + moduleData.SerialNumber, "", GetReportTableColumns("DDrivePistonStroke"));
            // Maps the stored sub-test titles to report text. A title other than these two keys
            // makes the indexer below throw KeyNotFoundException.
            var checkDictionary = new Dictionary<string, string>
            {
                {"Position 100%", AquariusText.PistonStrokeTest100Percent },
                {"Position 0%", AquariusText.PistonStrokeTest0Percent }
            };

            // Rows follow the stored order and are numbered from 1. For example, two sub results
            // give rows "1" and "2". An empty array still adds the table, with no rows.
            for (var i = 0; i < mainResult.sequence_main_result.Length; i++)
            {
                var subTest = mainResult.sequence_main_result[i];

                // Position and both limits are each merged with their own unit. The status column
                // uses the record's overall_status for every row, not a per-sub-test status.
                TableBuilder.addDataRowToTable(dDrivePistonStrokeTestTable, string.Format("{0}", i + 1), checkDictionary[subTest.title], GetMergedValueAndUnitString(subTest.position, subTest.position_unit), GetMergedValueAndUnitString(subTest.lower_limit, subTest.lower_limit_unit), GetMergedValueAndUnitString(subTest.upper_limit, subTest.upper_limit_unit), GetEStatusStringNameForReports(mainResult.overall_status));
            }

            reportItems.Add(dDrivePistonStrokeTestTable);

            var micrometerSnr = string.Empty;
            var micrometerName = string.Empty;
            // The micrometer name and serial come from the same input record, so they are filled
            // together or both left empty.
            if (functionalTestToolDataList != null)
            {
                var functionalTestToolInputRecord = functionalTestToolDataList.GetFunctionalTestToolDataInputRecord();
                micrometerSnr = functionalTestToolInputRecord.Micrometer;
                micrometerName = functionalTestToolInputRecord.MicrometerName;
            }

            var micrometerTable = TableBuilder.createTable("Micrometer " + micrometerSnr, "", "", "");
            TableBuilder.addDataRowToTable(micrometerTable, "", "", AquariusText.TestEquipmentType + ":", AquariusText.Micrometer);
            TableBuilder.addDataRowToTable(micrometerTable, "", "", AquariusText.Name + ":", micrometerName);
            TableBuilder.addDataRowToTable(micrometerTable, "", "", AquariusText.SerialNumber + ":", micrometerSnr);
            reportItems.Add(micrometerTable);

            return reportItems;
        }

        /// <summary>
        /// Builds a one-row DDriveCheck table with row 3, the lock mechanism check, from a locking
        /// mechanism record.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForLockingMechanismTest(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDDriveLockingMechanismTestRecord)resultDb.resources[0];

            var table = TableBuilder.createTable("DDriveCheck " + moduleData.SerialNumber, "", GetReportTableColumns("DDriveCheck"));
            TableBuilder.addDataRowToTable(table, "3", "", AquariusText.BuretteLockMechanismWorks, GetEStatusStringNameForReports(mainResult.overall_status));

            reportItems.Add(table);
            return reportItems;
        }

        /// <summary>
        /// Builds the sensor communication table from a communication test record.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForSensorCommunicationTest(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDSensCommunicationTestRecord)resultDb.resources[0];

            var table = TableBuilder.createTable("DSensSensorCommunicationTest " + moduleData.SerialNumber, "", GetReportTableColumns("DSensSensorCommunicationTest"));
            // The two rows read separate fields, detection_status and data_integrity_status,
            // rather than an overall status.
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.SensorSuccessfullyDetected, GetEStatusStringNameForReports(mainResult.detection_status));
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.SensorDataIntegrityTestSuccessful, GetEStatusStringNameForReports(mainResult.data_integrity_status));

            reportItems.Add(table);
            return reportItems;
        }

        /// <summary>
        /// Builds the polarized sensor table from four separate status fields, then appends a
        /// digital multimeter equipment table.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForSensorFunctionalTest(string resultFullPath, IModuleData moduleData, IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsPolarizedDSensFunctionalTestRecord)resultDb.resources[0];

            var dSensSensorFunctionalTestTable = TableBuilder.createTable("DSensPolarizedSensorFunctionalTest " + moduleData.SerialNumber, "", GetReportTableColumns("DSensPolarizedSensorFunctionalTest"));
            // Rows 1 and 2 take the dvm diff and zero statuses, and rows 3 and 4 take the adc diff
            // and zero statuses. The labels match them as gain and offset of polarization and of
            // measurement.
            TableBuilder.addDataRowToTable(dSensSensorFunctionalTestTable, "1", "", AquariusText.UpolPolarizationGainFunctionsProperly, GetEStatusStringNameForReports(mainResult.dvm_value_upol_diff_status));
            TableBuilder.addDataRowToTable(dSensSensorFunctionalTestTable, "2", "", AquariusText.UpolPolarizationOffsetFunctionsProperly, GetEStatusStringNameForReports(mainResult.dvm_value_upol_zero_status));
            TableBuilder.addDataRowToTable(dSensSensorFunctionalTestTable, "3", "", AquariusText.UpolMeasurementGainFunctionsProperly, GetEStatusStringNameForReports(mainResult.adc_value_upol_diff_status));
            TableBuilder.addDataRowToTable(dSensSensorFunctionalTestTable, "4", "", AquariusText.UpolMeasurementOffsetFunctionsProperly, GetEStatusStringNameForReports(mainResult.adc_value_upol_zero_status));
            reportItems.Add(dSensSensorFunctionalTestTable);

            var digitalMultimeterSnr = string.Empty;
            var digitalMultimeterName = string.Empty;
            if (functionalTestToolDataList != null)
            {
                var functionalTestToolInputRecord = functionalTestToolDataList.GetFunctionalTestToolDataInputRecord();
                digitalMultimeterSnr = functionalTestToolInputRecord.DigitalMultimeter;
                digitalMultimeterName = functionalTestToolInputRecord.DigitalMultimeterName;
            }

            // As with the other tools, a null tool list leaves both the name and serial rows
            // blank.
            var digitalMultimeterTable = TableBuilder.createTable("DigitalMultimeter " + digitalMultimeterSnr, "", "", "");
            TableBuilder.addDataRowToTable(digitalMultimeterTable, "", "", AquariusText.TestEquipmentType + ":", AquariusText.DigitalMultimeter);
            TableBuilder.addDataRowToTable(digitalMultimeterTable, "", "", AquariusText.Name + ":", digitalMultimeterName);
            TableBuilder.addDataRowToTable(digitalMultimeterTable, "", "", AquariusText.SerialNumber + ":", digitalMultimeterSnr);
            reportItems.Add(digitalMultimeterTable);

            return reportItems;
        }

        /// <summary>
        /// Builds a one-row DBuretteCheck table with row 1, burette detection, from the same RFID
        /// record type that the DDriveCheck RFID rows use.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForBuretteRfidTest(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsDDriveBuretteRfidTestRecord)resultDb.resources[0];

            var table = TableBuilder.createTable("DBuretteCheck " + moduleData.SerialNumber, "", GetReportTableColumns("DBuretteCheck"));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.BuretteSuccessfullyDetected, GetEStatusStringNameForReports(mainResult.overall_status));

            reportItems.Add(table);
            return reportItems;
        }

        /// <summary>
        /// Builds the terminal table with four rows from one terminal test record.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForTerminalV2Test(string resultFullPath, IModuleData moduleData)
        {
            var reportItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (LarsTerminalTestRecord)resultDb.resources[0];

            var table = TableBuilder.createTable("EvaTerminalTests " + moduleData.SerialNumber, "", GetReportTableColumns("EvaTerminalTests"));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.TouchFunctionalityWorksProperly, GetEStatusStringNameForReports(mainResult.touch));
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.DisplayWorksWithoutErrors, GetEStatusStringNameForReports(mainResult.display));
            // Touch and display pass straight to the status name. Backlight and status light
            // values go through GetBacklightTestResult and GetStatusLightTestResult first to
            // obtain a status.
            TableBuilder.addDataRowToTable(table, "3", "", AquariusText.BacklightWorksWithoutError, GetEStatusStringNameForReports(GetBacklightTestResult(mainResult.backlight)));
            TableBuilder.addDataRowToTable(table, "4", "", AquariusText.StatusLightFunctionsProperly, GetEStatusStringNameForReports(GetStatusLightTestResult(mainResult.statuslight)));

            reportItems.Add(table);
            return reportItems;
        }

        /// <summary>
        /// Builds the interface check table and a generator interface tester table. The test type
        /// only selects the table prefix.
        /// </summary>
        private static List<ICustomerReportItem> GetReportTablesForGeneratorElectrodeInterfaceTest(string resultFullPath, IModuleData moduleData, AquariusTest testType)
        {
            var moduleItems = new List<ICustomerReportItem>();

            var resultDb = PdkDbUtility.LoadPdkDb(resultFullPath);
            var mainResult = (CoulGeneratorFunctionalTestRecord)resultDb.resources[0];

            // GeneratorElectrodeInterfaceSingleModule selects "GeneratorElectrodeInterfaceTest"
            // and GeneratorElectrodeInterface selects "EvaGeneratorElectrodeInterfaceTest". Any
            // other value gives an empty prefix, so the id becomes a space plus the serial and
            // GetReportTableColumns receives an empty string.
            var tablePrefix = testType == AquariusTest.GeneratorElectrodeInterfaceSingleModule ?
                "GeneratorElectrodeInterfaceTest" : testType == AquariusTest.GeneratorElectrodeInterface ?
                "EvaGeneratorElectrodeInterfaceTest" : string.Empty;
            // Each row label is prefixed with the interface-one text and ": ".
            var tableNumerator = AquariusText.GeneratorElectrodeOneInterfacePrefix;
            var checkInterfaceTable = TableBuilder.createTable(tablePrefix + " " + moduleData.SerialNumber, "", GetReportTableColumns(tablePrefix));

            TableBuilder.addDataRowToTable(checkInterfaceTable, "1", "", tableNumerator + ": " + AquariusText.GeneratorInterfaceTesterSuccessfullyDetected, GetEStatusStringNameForReports(mainResult.communication_status));
            TableBuilder.addDataRowToTable(checkInterfaceTable, "2", "", tableNumerator + ": " + AquariusText.CurrentGenerationFunctionsProperly, GetEStatusStringNameForReports(mainResult.signal_check_status));

            moduleItems.Add(checkInterfaceTable);


            // The tester serial comes from the service_tool stored in the result record, since
            // this method takes no functional test tool list.
            var generatorInterfaceToolTable = TableBuilder.createTable("GeneratorInterfaceTester " + mainResult.service_tool.snr, "", "", "");
            TableBuilder.addDataRowToTable(generatorInterfaceToolTable, "", "", AquariusText.TestEquipmentType + ":", AquariusText.GeneratorInterfaceTester);
            TableBuilder.addDataRowToTable(generatorInterfaceToolTable, "", "", AquariusText.SerialNumber + ":", mainResult.service_tool.snr);
            moduleItems.Add(generatorInterfaceToolTable);

            return moduleItems;
        }

        #endregion
    }
}
