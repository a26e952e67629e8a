/*
 * Builds customer-report tables for Aquarius functional tests: placeholder tables whose results
 * all read NA, a pass/fail table for solvent pump detection, and a test-equipment table for a
 * resistor adapter box. Tables are keyed by a string made of a table id, a space and a serial
 * number, such as "DDriveCheck 12345". GetReportTableWithNaResult takes the id from that key,
 * picks the matching NA builder and passes the full key on as the table title. Each NA builder in
 * this file then looks up its column headers with GetReportTableColumns using the same id. These
 * methods keep no state, and every call builds a new table.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using System.Collections.Generic;
using System.Linq;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public static partial class AquariusTableHelper
    {
        /// <summary>
        /// Returns an empty list when no tool data list is given, and otherwise a list holding
        /// exactly one table for the adapter box. The box's serial number is used twice: once as
        /// part of the table title and once as the value of the serial number row.
        /// </summary>
        private static List<ICustomerReportItem> GetTestEquipmentTableForResistorAdapterBox(IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var customerReportItemList = new List<ICustomerReportItem>();

            if (functionalTestToolDataList != null)
            {
                // Only the input record of the tool data is read. Its ResistorAdapterBox value
                // supplies both the title suffix and the serial number shown in the row.
                var functionalTestToolData = functionalTestToolDataList.GetFunctionalTestToolDataInputRecord();
                // Unlike the other tables in this file, this one gets its three trailing header
                // strings passed directly as empty values rather than from GetReportTableColumns.
                var table = (Table)TableBuilder.createTable("ResistorAdapterBox " + functionalTestToolData.ResistorAdapterBox, "", "", "");
                TableBuilder.addDataRowToTable(table, "", "", AquariusText.TestEquipmentType + ":", AquariusText.ResistorAdapterBox10kOhm);
                TableBuilder.addDataRowToTable(table, "", "", AquariusText.SerialNumber + ":", functionalTestToolData.ResistorAdapterBox);
                customerReportItemList.Add(table);
            }
            return customerReportItemList;
        }

        /// <summary>
        /// dPump must not be null, because its SerialNumber is read without a check. The title
        /// "DPumpCheck " plus the serial number follows the same id-space-serial pattern that
        /// GetTableId splits. The single row shows Passed when isDetected is true and Failed
        /// otherwise.
        /// </summary>
        public static ICustomerReportItem CreateTableForDPumpDetection(IModuleData dPump, bool isDetected)
        {
            // The column lookup uses the bare "DPumpCheck" id, which shares its Check/Result
            // headers with DDriveCheck and DBuretteCheck.
            var table = (Table)TableBuilder.createTable("DPumpCheck " + dPump.SerialNumber, "", GetReportTableColumns("DPumpCheck"));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.SolventPumpSuccessfullyDetected,
                isDetected ? AquariusText.Passed : AquariusText.Failed);
            return table;
        }

        /// <summary>
        /// Maps a bare table id, with no serial number, to its column header texts. Callers that
        /// hold a full key must strip the serial first, as the NA builders do through GetTableId.
        /// Any id not listed gives an empty array, not null. Each call returns a new array, so a
        /// caller that changes the result cannot affect later lookups.
        /// </summary>
        public static string[] GetReportTableColumns(string tableId)
        {
            switch (tableId)
            {
                case "EvaTerminalTests":
                    return new[] { AquariusText.TerminalTests, AquariusText.Result };
                case "EvaMainBoardInterfaceTests":
                    return new[] { AquariusText.MainBoardInterfaceTests, AquariusText.Result };
                case "EvaDeviceBoardInterfaceTests":
                    return new[] { AquariusText.DeviceBoardInterfaceTests, AquariusText.Result };
                case "CoulometerBoardInterfaceTests":
                    return new[] { AquariusText.CoulometerBoardInterfaceTests, AquariusText.Result };
                case "EvaInternalStirrerTests":
                    return new[] { AquariusText.InternalStirrerTests, AquariusText.Result };
                case "EvaSensorCableTests":
                    return new[] { AquariusText.SensorCableTests, AquariusText.Result };
                case "EvaSensorCableAdditionalTests":
                    return new[] { AquariusText.AdditionalSensorCableTests, AquariusText.Result };
                // These three check tables share the same two headers, so they fall through to one
                // return.
                case "DDriveCheck":
                case "DBuretteCheck":
                case "DPumpCheck":
                    return new[] { AquariusText.Check, AquariusText.Result };
                // The piston stroke table is the only one here with four headers. Its rows
                // therefore carry four result values after the label instead of one.
                case "DDrivePistonStroke":
                    return new[] { AquariusText.Result, AquariusText.LowerLimit, AquariusText.UpperLimit, AquariusText.Status };
                case "DSensSensorCommunicationTest":
                    return new[] { AquariusText.SensorCommunicationTest, AquariusText.Result };
                case "DSensPolarizedSensorFunctionalTest":
                    return new[] { AquariusText.PolarizedSensorFunctionalTest, AquariusText.Result };
                // Both the Eva-prefixed id and the plain id give the same interface-test headers.
                case "EvaGeneratorElectrodeInterfaceTest":
                case "GeneratorElectrodeInterfaceTest":
                    return new[] { AquariusText.GeneratorElectrodeInterfaceTest, AquariusText.Result };
                case "EvaGeneratorInterfaceCableTest":
                    return new[] { AquariusText.GeneratorElectrodeCableTest, AquariusText.Result };
                case "GeneratorElectrodeFunctionalTest":
                    return new[] { AquariusText.GeneratorElectrodeCommunicationTest, AquariusText.Result };
                case "Adjustment":
                    return new[] { AquariusText.Adjustment, AquariusText.Result };
                default:
                    return new string[0];
            }
        }

        /// <summary>
        /// Expects the full key, for example "DBuretteCheck 12345". The id "DBuretteCheck" chooses
        /// GetBuretteCheckNaTable, which gets the unchanged key as its title. An id that has no
        /// case here gives null, so callers must handle a null table. This includes ids that do
        /// have headers in GetReportTableColumns.
        /// </summary>
        public static Table GetReportTableWithNaResult(string tableIdWithSerialNumber)
        {
            switch (GetTableId(tableIdWithSerialNumber))
            {
                case "EvaTerminalTests":
                    return GetEvaTerminalTestsNaTable(tableIdWithSerialNumber);
                case "EvaMainBoardInterfaceTests":
                    return GetEvaMainBoardInterfaceTestsNaTable(tableIdWithSerialNumber);
                case "EvaInternalStirrerTests":
                    return GetEvaInternalStirrerTestsNaTable(tableIdWithSerialNumber);
                case "EvaSensorCableTests":
                    return GetEvaSensorCableTestsNaTable(tableIdWithSerialNumber);
                case "DDriveCheck":
                    return GetDDriveCheckNaTable(tableIdWithSerialNumber);
                case "DDrivePistonStroke":
                    return GetDDrivePistonStrokeNaTable(tableIdWithSerialNumber);
                case "DSensSensorCommunicationTest":
                    return GetDSensSensorCommunicationTestNaTable(tableIdWithSerialNumber);
                case "DSensPolarizedSensorFunctionalTest":
                    return GetDSensPolarizedSensorFunctionalTestNaTable(tableIdWithSerialNumber);
                case "DBuretteCheck":
                    return GetBuretteCheckNaTable(tableIdWithSerialNumber);
                case "GeneratorElectrodeInterfaceTest":
                    return GetGeneratorElectrodeInterfaceTestNaTable(tableIdWithSerialNumber);
                case "GeneratorElectrodeFunctionalTest":
                    return GetGeneratorElectrodeFunctionalTestNaTable(tableIdWithSerialNumber);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the text before the first space. For "DDriveCheck 12345" that is "DDriveCheck".
        /// A key with no space is returned whole. A key that starts with a space gives an empty id,
        /// which matches no case in the callers. The input must not be null, because Split is
        /// called on it directly.
        /// </summary>
        private static string GetTableId(string tableIdWithSerialNumber)
        {
            // Split keeps empty entries. With "A  B" (two spaces) the parts are "A", "" and "B",
            // and only the first one is used.
            var tableIdParts = tableIdWithSerialNumber.Split(' ');
            if (tableIdParts.Any())
            {
                return tableIdParts[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// Each NA builder creates the table titled with the full key and takes its headers from
        /// the stripped id. It then adds fixed rows: a row number string, an empty second cell, a
        /// descriptive label and BalanceText.NA as the result. The row number strings are given
        /// literally and are not computed from their position.
        /// </summary>
        private static Table GetEvaTerminalTestsNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.TouchFunctionalityWorksProperly, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.DisplayWorksWithoutErrors, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "4", "", AquariusText.StatusLightFunctionsProperly, BalanceText.NA);
            // The USB-C rows reuse the generic USB detection and function texts and tell the port
            // apart only by the literal prefix.
            TableBuilder.addDataRowToTable(table, "5", "", "USB-C: " + AquariusText.UsbDeviceSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "6", "", "USB-C: " + AquariusText.UsbDeviceFunctionsWithoutErrors, BalanceText.NA);
            return table;
        }

        private static Table GetEvaMainBoardInterfaceTestsNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            // The USB1 and USB2 rows use the same two texts, differing only in their port prefix,
            // so each port gets a detection row and a function row.
            TableBuilder.addDataRowToTable(table, "1", "", "USB1: " + AquariusText.UsbDeviceSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", "USB1: " + AquariusText.UsbDeviceFunctionsWithoutErrors, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "3", "", "USB2: " + AquariusText.UsbDeviceSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "4", "", "USB2: " + AquariusText.UsbDeviceFunctionsWithoutErrors, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "5", "", AquariusText.EthernetCommunicationFunctionsWithoutError, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "6", "", AquariusText.ActorBusSuccessfullyDetected, BalanceText.NA);
            return table;
        }

        /// <summary>
        /// Unlike the other NA builders, this one is public. The dispatch in
        /// GetReportTableWithNaResult has no case that calls it.
        /// </summary>
        public static Table GetEvaDeviceBoardInterfaceTestsNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            // SENS1 and SENS2 each get a detection row and a signal-integrity row, built the same
            // way as the USB rows above.
            TableBuilder.addDataRowToTable(table, "1", "", "SENS1: " + AquariusText.SensorSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", "SENS1: " + AquariusText.SensorSignalIntegrityTestSuccessful, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "3", "", "SENS2: " + AquariusText.SensorSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "4", "", "SENS2: " + AquariusText.SensorSignalIntegrityTestSuccessful, BalanceText.NA);
            return table;
        }

        private static Table GetEvaInternalStirrerTestsNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.StirringSpeedOnePercentFunctionsProperly, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.StirringSpeedThirtyPercentFunctionsProperly, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "3", "", AquariusText.StirringSpeedOneHundredPercentFunctionsProperly, BalanceText.NA);
            return table;
        }

        private static Table GetEvaSensorCableTestsNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            // The cable test covers only the DB/SENS1 path, with the same two sensor texts as the
            // device board table.
            TableBuilder.addDataRowToTable(table, "1", "", "DB/SENS1: " + AquariusText.SensorSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", "DB/SENS1: " + AquariusText.SensorSignalIntegrityTestSuccessful, BalanceText.NA);
            return table;
        }

        private static Table GetDDriveCheckNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.BuretteDriveSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.NoExcessiveNoise, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "3", "", AquariusText.BuretteLockMechanismWorks, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "4", "", AquariusText.RfidReaderSuccessfullyDetectsBurette, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "5", "", AquariusText.PistonForceTestSuccessful, BalanceText.NA);
            return table;
        }

        /// <summary>
        /// The test name goes in the second cell here instead of the third. It is followed by four
        /// NA values, one for each of the Result, LowerLimit, UpperLimit and Status headers that
        /// GetReportTableColumns returns for "DDrivePistonStroke".
        /// </summary>
        private static Table GetDDrivePistonStrokeNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", AquariusText.PistonStrokeTest100Percent, BalanceText.NA, BalanceText.NA, BalanceText.NA, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", AquariusText.PistonStrokeTest0Percent, BalanceText.NA, BalanceText.NA, BalanceText.NA, BalanceText.NA);
            return table;
        }

        private static Table GetDSensSensorCommunicationTestNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.SensorSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.SensorDataIntegrityTestSuccessful, BalanceText.NA);
            return table;
        }

        private static Table GetDSensPolarizedSensorFunctionalTestNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.UpolPolarizationGainFunctionsProperly, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.UpolPolarizationOffsetFunctionsProperly, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "3", "", AquariusText.UpolMeasurementGainFunctionsProperly, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "4", "", AquariusText.UpolMeasurementOffsetFunctionsProperly, BalanceText.NA);
            return table;
        }

        /// <summary>
        /// Reached through the "DBuretteCheck" id. Its headers are the shared Check/Result pair.
        /// </summary>
        private static Table GetBuretteCheckNaTable(string tableIdWithSerialNumber)
        {
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", AquariusText.BuretteSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", AquariusText.LeakageTestSuccessfulRowTitle, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "3", "", AquariusText.ValveTestSuccessfulRowTitle, BalanceText.NA);
            return table;
        }

        /// <summary>
        /// Every row label is prefixed with the first generator electrode's interface text followed
        /// by ": ". The prefix is read once into a local and reused for both rows.
        /// </summary>
        private static Table GetGeneratorElectrodeInterfaceTestNaTable(string tableIdWithSerialNumber)
        {
            var prefix = AquariusText.GeneratorElectrodeOneInterfacePrefix;
            var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
            TableBuilder.addDataRowToTable(table, "1", "", prefix + ": " + AquariusText.GeneratorInterfaceTesterSuccessfullyDetected, BalanceText.NA);
            TableBuilder.addDataRowToTable(table, "2", "", prefix + ": " + AquariusText.CurrentGenerationFunctionsProperly, BalanceText.NA);
            return table;
        }
    }
}
