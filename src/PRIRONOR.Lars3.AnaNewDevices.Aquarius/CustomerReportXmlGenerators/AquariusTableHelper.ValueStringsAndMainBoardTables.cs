using System;
using System.Collections.Generic;
using System.Globalization;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Converter;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public static partial class AquariusTableHelper
    {
        /// <param name="formattedResult"> formattedResults-List to which table data should be added </param>
        /// <param name="adjustmentLimits"> limits table of the coulometric generator adjustment record </param>
        private static void AddCoulGeneratorAdjustmentLimitsData(FormattedResult formattedResult, LarsCoulGeneratorAdjustmentLimitsRecord adjustmentLimits)
        {
            // Rows appear in the order they are appended, so the title must come before the limit
            // parameters.
            formattedResult.AppendTitle(new PRIRONOR.Lars3.Record.Title() { Key = "Aquarius:Limits"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly() { Key = "Aquarius:DummyKey", Value = adjustmentLimits.dummy_key});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly() { Key = "Aquarius:LowerTemperatureLimit", Value = GetMergedValueAndUnitString(adjustmentLimits.lower_temperature_limit, adjustmentLimits.lower_temperature_limit_unit)});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly() { Key = "Aquarius:UpperTemperatureLimit", Value = GetMergedValueAndUnitString(adjustmentLimits.upper_temperature_limit, adjustmentLimits.upper_temperature_limit_unit)});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly() { Key = "Aquarius:MaxRelStdDev", Value = GetMergedValueAndUnitString(adjustmentLimits.max_rel_std_dev, adjustmentLimits.max_rel_std_dev_unit)});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly() { Key = "Aquarius:MaxAdjustmentTolerance", Value = GetMergedValueAndUnitString(adjustmentLimits.max_adjustment_tolerance, adjustmentLimits.max_adjustment_tolerance_unit)});
        }

        #region String manipulation Helper Functions

        /// <summary>
        /// Merges a value and a ECommonUnit enum-value to a string using the Display.name string of the enum value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string GetMergedValueAndUnitString(double value, ECommonUnit unit)
        {
            // The double is converted with the current culture, so 1.5 can come out as "1,5 mL"
            // where a comma is the decimal separator.
            return value + " " + GetEnumStringName(unit);
        }

        /// <summary>
        /// Merges a decfloat value and a ECommonUnit enum-value to a string using the Display.name string of the enum value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string GetMergedValueAndUnitString(decfloat value, ECommonUnit unit)
        {
            // A null decfloat gives an empty string, so the result is only " " followed by the
            // unit name, for example " mL".
            return value?.ToString() + " " + GetEnumStringName(unit);
        }

        /// <summary>
        /// Merges a value and a ECommonUnit enum-value to a string using the Display.name string of the enum value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string GetMergedValueAndUnitString(int value, ECommonUnit unit)
        {
            return value + " " + GetEnumStringName(unit);
        }

        /// <summary>
        /// Converts the enum value to a string using the display-attribute
        /// If one of the skipped states is applied, the string of EAquariusStatus.eStatus_NotApplicable is used instead
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private static string GetEStatusStringNameForReports(EAquariusStatus status)
        {
            EAquariusStatus convertedStatus = status;

            // Every Skipped variant is shown as NotApplied, so the report never tells why a step
            // was skipped. A new Skipped value added to the enum must also be added here, or it
            // appears under its own name.
            if (status == EAquariusStatus.eStatus_Skipped || status == EAquariusStatus.eStatus_Skipped || status == EAquariusStatus.eStatus_Skipped
                || status == EAquariusStatus.eStatus_Skipped || status == EAquariusStatus.eStatus_Skipped ||
                status == EAquariusStatus.eStatus_Skipped || status == EAquariusStatus.eStatus_Skipped || status == EAquariusStatus.eStatus_Skipped ||
                status == EAquariusStatus.eStatus_Skipped || status == EAquariusStatus.eStatus_Skipped)
            {
                convertedStatus = EAquariusStatus.eStatus_NotApplicable;
            }

            return GetEnumStringName(convertedStatus);
        }

        /// <summary>
        /// Converts the enum value to a string using the display-attribute
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumStringName(Enum enumValue)
        {
            EnumToDisplayAttributeConverter converter = new EnumToDisplayAttributeConverter();
            try
            {
                // The "Name" parameter selects the Display attribute's Name, and InvariantCulture
                // makes the output independent of the current UI culture.
                return (string)converter.Convert(enumValue, enumValue.GetType(), "Name", CultureInfo.InvariantCulture);
            }
            catch
            {
                return enumValue.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Used for old functions in reports, which still use the old component based tabledesign.
        /// Old component based tabledesign has been completely replaced with the new v5 tabledesign using pdk-parameters
        /// Functions which are still using the old component based tabledesign need to be rewritten to support the new v5 tabledesign
        /// Please refer to the V5 tabledesign and the help there for a detailed description of the new tabledesign, including all relevant parameters and detailled column descriptions.
        /// </summary>
        /// <param name="testType"></param>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <param name="functionalTestToolDataList"></param>
        /// <returns></returns>
        public static List<ICustomerReportItem> GetTablesForReport(AquariusTest testType, string resultFullPath, IModuleData moduleData, IFunctionalTestToolsDataList functionalTestToolDataList)
        {
            var tablesForReport = new List<ICustomerReportItem>();

            // Each case appends the tables for one test type. The cases in the last group, and any
            // value not listed, return an empty list, and the caller then falls back to the
            // default layout.
            switch (testType)
            {
                case AquariusTest.Usb:
                    tablesForReport.AddRange(GetReportTablesForUsbTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.EthernetInterface:
                    tablesForReport.AddRange(GetReportTablesForEthernetTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.ActorBus:
                    tablesForReport.AddRange(GetReportTablesForActorBusTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.SensorInput:
                    tablesForReport.AddRange(GetReportTablesForSensorInputTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.InternalStirrer:
                    tablesForReport.AddRange(GetReportTablesForStirrerTest(resultFullPath, moduleData));
                    break;

                // Both sensor cable variants share one builder, which picks the table name from
                // testType.
                case AquariusTest.SensorCable:
                case AquariusTest.SensorCableAdditional:
                    tablesForReport.AddRange(GetReportTablesForSensorCableTest(resultFullPath, moduleData, testType));
                    break;

                case AquariusTest.MovePiston:
                    tablesForReport.AddRange(GetReportTablesForMovePistonTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.DDriveRfidV1:
                    tablesForReport.AddRange(GetReportTablesForDDriveRfidV1Test(resultFullPath, moduleData));
                    break;
                case AquariusTest.DDriveRfid:
                    tablesForReport.AddRange(GetReportTablesForDDriveRfidTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.LockingMechanism:
                    tablesForReport.AddRange(GetReportTablesForLockingMechanismTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.PistonForce:
                    tablesForReport.AddRange(GetReportTablesForPistonForceTest(resultFullPath, moduleData, functionalTestToolDataList));
                    break;

                case AquariusTest.PistonStroke:
                    tablesForReport.AddRange(GetReportTablesForPistonStrokeTest(resultFullPath, moduleData, functionalTestToolDataList));
                    break;

                case AquariusTest.SensorCommunication:
                    tablesForReport.AddRange(GetReportTablesForSensorCommunicationTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.SensorFunctional:
                    tablesForReport.AddRange(GetReportTablesForSensorFunctionalTest(resultFullPath, moduleData, functionalTestToolDataList));
                    break;

                case AquariusTest.BuretteRfid:
                    tablesForReport.AddRange(GetReportTablesForBuretteRfidTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.TerminalV2:
                    tablesForReport.AddRange(GetReportTablesForTerminalV2Test(resultFullPath, moduleData));
                    break;

                // Both generator electrode interface variants pass testType on so the builder can
                // tell them apart.
                case AquariusTest.GeneratorElectrodeInterface:
                case AquariusTest.GeneratorElectrodeInterfaceSingleModule:
                    tablesForReport.AddRange(GetReportTablesForGeneratorElectrodeInterfaceTest(resultFullPath, moduleData, testType));
                    break;

                case AquariusTest.GeneratorInterfaceCable:
                    tablesForReport.AddRange(GetReportTablesForGeneratorInterfaceCableTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.GeneratorElectrodeFunctional:
                    tablesForReport.AddRange(GetReportTablesForGeneratorElectrodeFunctionalTest(resultFullPath, moduleData));
                    break;

                case AquariusTest.FillAndDrain:
                    tablesForReport.AddRange(GetReportTablesForDPumpV2Test(resultFullPath, moduleData));
                    break;

                case AquariusTest.SpindleCompensationV2Adjustment:
                    tablesForReport.AddRange(GetReportTablesForSpindleCompensationV2Adjustment(resultFullPath));
                    break;

                case AquariusTest.PistonForceV2Adjustment:
                    tablesForReport.AddRange(GetReportTablesForPistonForceV2Adjustment(resultFullPath));
                    break;

                case AquariusTest.PowerSupply:
                case AquariusTest.Terminal:
                case AquariusTest.DPump:
                case AquariusTest.RinseBurette:
                case AquariusTest.GeneratorElectrodeFunctionalTest:
                case AquariusTest.GeneratorInterfaceAdjustment:
                case AquariusTest.GeneratorElectrodeAdjustment:
                case AquariusTest.CalibrateGeneratorInterface:
                case AquariusTest.GeneratorInterfaceCalibration:
                case AquariusTest.DPumpFunctionalTest:
                    //use default version
                    break;
            }

            return tablesForReport;
        }

        #region New V5 Tables
        /// <summary>
        /// Evaluates the LarsUsbRecord Result File and creates a list of tables to be added to the report.
        /// </summary>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <returns></returns>
        private static List<ICustomerReportItem> GetReportTablesForUsbTest(string resultFullPath, IModuleData moduleData)
        {
            var reportTables = new List<ICustomerReportItem>();

            // Only the first resource of the loaded file is read, and the cast throws
            // InvalidCastException if that resource is of another record type.
            var larsUsbRecord = (LarsUsbRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            // order usb-c port first - to keep the old layout with usb2 below usb1, we insert the usb-c row first to insert the usb1 directly above
            var tableItemUsbC = TableBuilder.createTable("EvaTerminalTests " + moduleData.SerialNumber, "", GetReportTableColumns("EvaTerminalTests"));
            var tableItemUsb = TableBuilder.createTable("EvaMainBoardInterfaceTests " + moduleData.SerialNumber, "", GetReportTableColumns("EvaMainBoardInterfaceTests"));

            // Only ports present in the record produce rows. An empty result array yields two
            // tables with no rows, and a port listed twice adds duplicate row numbers.
            for (int i = 0; i < larsUsbRecord.sequence_main_result.Length; i++)
            {
                var mainResult = larsUsbRecord.sequence_main_result[i];

                string usbPortName = mainResult.usb_port;
                //old report had no "dynamic" layout -> usb1 and usb2 where always inserted with the according row numbers. In this case - only the existing usb port results are generated

                var isUsbC = usbPortName == "USB-C";
                // Row numbers follow the port name: "USB-C" rows 5 and 6 in the terminal table,
                // "USB1" rows 1 and 2, and any other name rows 3 and 4 in the main board table.
                var row = isUsbC ? 5 : usbPortName == "USB1" ? 1 : 3;

                // Each port adds two rows, detection first and communication second, so a row
                // number N always pairs with N + 1.
                var table = isUsbC ? tableItemUsbC : tableItemUsb;
                TableBuilder.addDataRowToTable((Table)table, row.ToString(), "", usbPortName + ": " + AquariusText.UsbDeviceSuccessfullyDetected, GetEStatusStringNameForReports(mainResult.detection));
                TableBuilder.addDataRowToTable((Table)table, (row + 1).ToString(), "", usbPortName + ": " + AquariusText.UsbDeviceFunctionsWithoutErrors, GetEStatusStringNameForReports(mainResult.communication));
            }
            // The USB-C table is added first so that it sits above the main board table in the
            // report.
            reportTables.Add(tableItemUsbC);
            reportTables.Add(tableItemUsb);

            return reportTables;
        }

        /// <summary>
        /// Evaluates the LarsEthernetRecord Result File and creates a list of tables to be added to the report.
        /// </summary>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <returns></returns>
        private static List<ICustomerReportItem> GetReportTablesForEthernetTest(string resultFullPath, IModuleData moduleData)
        {
            var reportTables = new List<ICustomerReportItem>();

            var larsEthernetRecord = (LarsEthernetRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            var tableItem = TableBuilder.createTable("EvaMainBoardInterfaceTests " + moduleData.SerialNumber, "", GetReportTableColumns("EvaMainBoardInterfaceTests"));
            // Ethernet is written as row 5 of the main board table. That number matches the second
            // USB-C row in the terminal table, but the two tables are built separately.
            TableBuilder.addDataRowToTable((Table)tableItem, "5", "", AquariusText.EthernetCommunicationFunctionsWithoutError, GetEStatusStringNameForReports(larsEthernetRecord.overall_status));
            reportTables.Add(tableItem);

            return reportTables;
        }

        /// <summary>
        /// Evaluates the LarsActorBusComRecord Result File and creates a list of tables to be added to the report.
        /// If the LarsActorBusComRecord contains no MainResultTable the method will fail due to an IndexOutOfRange-Exception.
        /// </summary>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <returns></returns>
        private static List<ICustomerReportItem> GetReportTablesForActorBusTest(string resultFullPath, IModuleData moduleData)
        {
            var reportTables = new List<ICustomerReportItem>();

            var larsActorBusComRecord = (LarsActorBusComRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            var tableItem = TableBuilder.createTable("EvaMainBoardInterfaceTests " + moduleData.SerialNumber, "", GetReportTableColumns("EvaMainBoardInterfaceTests"));
            // Only the first main result is reported. An empty sequence_main_result throws
            // IndexOutOfRangeException.
            TableBuilder.addDataRowToTable((Table)tableItem, "6", "", AquariusText.ActorBusSuccessfullyDetected, GetEStatusStringNameForReports(larsActorBusComRecord.sequence_main_result[0].detection));
            reportTables.Add(tableItem);

            return reportTables;
        }

        /// <summary>
        /// Evaluates the LarsSensorInputComRecord Result File and creates a list of tables to be added to the report.
        /// For each sensor input there will also be a seperate requirement table added with the Test equipment and serial number
        /// </summary>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <returns></returns>
        private static List<ICustomerReportItem> GetReportTablesForSensorInputTest(string resultFullPath, IModuleData moduleData)
        {
            var reportTables = new List<ICustomerReportItem>();

            var larsSensorInputComRecord = (LarsSensorInputComRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            // The coulometer column layout is chosen when the first input name starts with "CB".
            // An empty result array falls back to the device board layout, and the table title
            // always keeps the device board name.
            var isCoulTest = larsSensorInputComRecord.sequence_main_result.Length > 0 && larsSensorInputComRecord.sequence_main_result[0].sensor_input.StartsWith("CB");
            var tableItem = TableBuilder.createTable("EvaDeviceBoardInterfaceTests " + moduleData.SerialNumber, "", GetReportTableColumns(isCoulTest ? "CoulometerBoardInterfaceTests" : "EvaDeviceBoardInterfaceTests"));
            reportTables.Add(tableItem);

            for (int i = 0; i < larsSensorInputComRecord.sequence_main_result.Length; i++)
            {
                var mainResult = larsSensorInputComRecord.sequence_main_result[i];
                // The "DB/" and "CB1/" prefixes are removed only for the row text. For example,
                // "DB/SENS2" becomes "SENS2".
                var sensorInputName = mainResult.sensor_input.Replace("DB/", "");
                sensorInputName = sensorInputName.Replace("CB1/", "");
                // Each input takes two rows. Input i uses rows 2i + 1 and 2i + 2, so the third
                // input (i = 2) takes rows 5 and 6.
                var rowNumberDetection = (i * 2) + 1;
                TableBuilder.addDataRowToTable((Table)tableItem, rowNumberDetection.ToString(), "", sensorInputName + ": " + AquariusText.SensorSuccessfullyDetected, GetEStatusStringNameForReports(mainResult.detection));
                TableBuilder.addDataRowToTable((Table)tableItem, (rowNumberDetection + 1).ToString(), "", sensorInputName + ": " + AquariusText.SensorSignalIntegrityTestSuccessful, GetEStatusStringNameForReports(mainResult.signal_check));

                //tool table
                var tableItemTool = TableBuilder.createTable("SensorInterfaceTester " + mainResult.snr, "", "", "");
                TableBuilder.addDataRowToTable((Table)tableItemTool, "", "", AquariusText.TestEquipmentType + ":", AquariusText.SensorInterfaceTester);
                TableBuilder.addDataRowToTable((Table)tableItemTool, "", "", AquariusText.SerialNumber + ":", mainResult.snr);
                reportTables.Add(tableItemTool);
            }
            return reportTables;
        }

        /// <summary>
        /// Evaluates the LarsIntStirrerRecord Result File and creates a list of tables to be added to the report.
        /// </summary>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <returns></returns>
        private static List<ICustomerReportItem> GetReportTablesForStirrerTest(string resultFullPath, IModuleData moduleData)
        {
            var reportTables = new List<ICustomerReportItem>();

            var larsIntStirrerRecord = (LarsIntStirrerRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            var tableItem = TableBuilder.createTable("EvaInternalStirrerTests " + moduleData.SerialNumber, "", GetReportTableColumns("EvaInternalStirrerTests"));
            TableBuilder.addDataRowToTable((Table)tableItem, "1", "", AquariusText.StirringSpeedOnePercentFunctionsProperly, GetEStatusStringNameForReports(larsIntStirrerRecord.speed_1));
            TableBuilder.addDataRowToTable((Table)tableItem, "2", "", AquariusText.StirringSpeedThirtyPercentFunctionsProperly, GetEStatusStringNameForReports(larsIntStirrerRecord.speed_30));
            TableBuilder.addDataRowToTable((Table)tableItem, "3", "", AquariusText.StirringSpeedOneHundredPercentFunctionsProperly, GetEStatusStringNameForReports(larsIntStirrerRecord.speed_100));
            reportTables.Add(tableItem);

            return reportTables;
        }

        /// <summary>
        /// Evaluates the LarsSensorCableFunctionalTestRecord Result File and creates a list of tables to be added to the report.
        /// There will also be a seperate requirement table added with the Test equipment and serial number
        /// </summary>
        /// <param name="resultFullPath"></param>
        /// <param name="moduleData"></param>
        /// <param name="testType"></param>
        /// <returns></returns>
        private static List<ICustomerReportItem> GetReportTablesForSensorCableTest(string resultFullPath, IModuleData moduleData, AquariusTest testType)
        {
            var reportTables = new List<ICustomerReportItem>();

            var larsSensorCableFunctionalTestRecord = (LarsSensorCableFunctionalTestRecord)PdkDbUtility.LoadPdkDb(resultFullPath).resources[0];
            // Any testType other than SensorCable is reported as the additional sensor cable
            // table.
            var tableName = testType == AquariusTest.SensorCable ? "EvaSensorCableTests" : "EvaSensorCableAdditionalTests";
            var tableItem = TableBuilder.createTable(tableName + " " + moduleData.SerialNumber, "", GetReportTableColumns(tableName));
            // The sensor name is fixed because the record does not hold the input name, and the
            // layout expects this one lead.
            var sensorName = "DB/SENS1"; //hardcoded, is order anyway - as the new table uses "Evf sensor lead" as a title and can not be mapped dynamically
            TableBuilder.addDataRowToTable((Table)tableItem, "1", "", sensorName + ": " + AquariusText.SensorSuccessfullyDetected, GetEStatusStringNameForReports(larsSensorCableFunctionalTestRecord.communication_status));
            TableBuilder.addDataRowToTable((Table)tableItem, "2", "", sensorName + ": " + AquariusText.SensorSignalIntegrityTestSuccessful, GetEStatusStringNameForReports(larsSensorCableFunctionalTestRecord.signal_check_status));
            reportTables.Add(tableItem);

            //tool table
            var tableItemTool = TableBuilder.createTable("SensorInterfaceTester " + larsSensorCableFunctionalTestRecord.snr, "", "", "");
            TableBuilder.addDataRowToTable((Table)tableItemTool, "", "", AquariusText.TestEquipmentType + ":", AquariusText.SensorInterfaceTester);
            TableBuilder.addDataRowToTable((Table)tableItemTool, "", "", AquariusText.SerialNumber + ":", larsSensorCableFunctionalTestRecord.snr);
            reportTables.Add(tableItemTool);

            return reportTables;
        }
        #endregion
    }
}
