/*
 * Turns Aquarius result files into report content: each file is loaded with PdkDbUtility.LoadPdkDb
 * and only its first resource is read as the result record. GetExecutorResultFromResultFile
 * reduces that record to a pass/fail verdict, while GetFormattedResultForRecord picks a per-test
 * formatter by AquariusTest. Every formatter starts from the same title and overall-status block,
 * then appends parameters, tables and shared sections in a fixed order, and that order is the
 * order they appear in the output. The section helpers AddDDriveData, AddBuretteData,
 * AddSensorData, AddDvmData, AddMicrometerData and AddPolarizedSensorAdjustmentData append to the
 * same FormattedResult passed in, so no state is kept between calls.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public static partial class AquariusTableHelper
    {
        #region Public Methods
        /// <summary>
        /// Maps a result file to an ExecutorResult from its first resource's overall_status alone;
        /// no per-test details are inspected.
        /// </summary>
        public static ExecutorResult GetExecutorResultFromResultFile(string fullPath)
        {
            // NotAvailable stays the answer when the first resource is not an IAquariusResult,
            // including when it is null, because the type pattern does not match either case.
            var result = ExecutorResult.NotAvailable;
            if (PdkDbUtility.LoadPdkDb(fullPath).resources[0] is IAquariusResult aquariusResult)
            {
                // Only eStatus_Passed counts as a pass; every other status value, whatever its
                // meaning, maps to Failed.
                result = aquariusResult.overall_status == EAquariusStatus.eStatus_Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the test type and returns the formatter's output for the file at fullPath;
        /// the formatter, not this method, loads and casts the file.
        /// </summary>
        public static FormattedResult GetFormattedResultForRecord(AquariusTest testType, string fullPath)
        {
            // A test type with no case below leaves this fresh FormattedResult untouched, so the
            // caller gets an empty result without even the title or status block.
            var result = new FormattedResult();
            switch (testType)
            {
                case AquariusTest.EthernetInterface:
                    result = GetEthernetTestFormattedResult(fullPath);
                    break;
                case AquariusTest.Usb:
                    result = GetUsbTestFormattedResult(fullPath);
                    break;
                case AquariusTest.ActorBus:
                    result = GetActorBusTestFormattedResult(fullPath);
                    break;
                case AquariusTest.SensorInput:
                    result = GetSensorInputTestFormattedResult(fullPath);
                    break;
                case AquariusTest.InternalStirrer:
                    result = GetInternalStirrerTestFormattedResult(fullPath);
                    break;
                case AquariusTest.MovePiston:
                    result = GetMovePistonTestFormattedResult(fullPath);
                    break;
                case AquariusTest.PistonForce:
                    result = GetPistonForceTestFormattedResult(fullPath);
                    break;
                case AquariusTest.PistonStroke:
                    result = GetPistonStrokeTestFormattedResult(fullPath);
                    break;
                case AquariusTest.RinseBurette:
                    result = GetRinseBuretteTestFormattedResult(fullPath);
                    break;
                case AquariusTest.DDriveRfid:
                    result = GetDDriveRfidTestFormattedResult(fullPath);
                    break;
                case AquariusTest.LockingMechanism:
                    result = GetLockingMechanismTestFormattedResult(fullPath);
                    break;
                case AquariusTest.BuretteRfid:
                    result = GetBuretteRfidTestFormattedResult(fullPath);
                    break;
                case AquariusTest.SensorCommunication:
                    result = GetSensorCommunicationTestFormattedResult(fullPath);
                    break;
                case AquariusTest.SensorFunctional:
                    result = GetSensorFunctionalTestFormattedResult(fullPath);
                    break;
                // Both cable test types share one formatter, so both must write a
                // LarsSensorCableFunctionalTestRecord as the file's first resource.
                case AquariusTest.SensorCable:
                case AquariusTest.SensorCableAdditional:
                    result = GetSensorCableTestFormattedResult(fullPath);
                    break;
                case AquariusTest.PolarizedSensorAdjustment:
                    result = GetPolarizedSensorAdjustmentFormattedResult(fullPath);
                    break;
                case AquariusTest.PistonHomePositionAdjustment:
                    result = GetPistonHomePositionAdjustmentFormattedResult(fullPath);
                    break;
                // The full and single-module generator electrode tests share one formatter and so
                // one record layout.
                case AquariusTest.GeneratorElectrodeInterface:
                case AquariusTest.GeneratorElectrodeInterfaceSingleModule:
                    result = GetGeneratorElectrodeInterfaceTestFormattedResult(fullPath);
                    break;
                case AquariusTest.GeneratorInterfaceCable:
                    result = GetGeneratorInterfaceCableTestFormattedResult(fullPath);
                    break;
                case AquariusTest.TerminalV2:
                    result = GetTerminalV2TestFormattedResult(fullPath);
                    break;
                // FillAndDrain is routed to the DPumpV2 formatter; the enum name and the method
                // name differ, so search for both when changing either.
                case AquariusTest.FillAndDrain:
                    result = GetDPumpV2TestFormattedResult(fullPath);
                    break;
                case AquariusTest.SpindleCompensationV2Adjustment:
                    result = GetSpindleCompensationV2AdjustmentFormattedResult(fullPath);
                    break;
                case AquariusTest.PistonForceV2Adjustment:
                    result = GetPistonForceV2AdjustmentFormattedResult(fullPath);
                    break;
                case AquariusTest.GeneratorInterfaceAdjustment:
                    result = GetGeneratorInterfaceAdjustmentFormattedResult(fullPath);
                    break;
            }
            // Each case overwrites result completely, so the value created at the top only
            // survives for unmatched test types.
            return result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Every per-test formatter starts here, so each report section opens with the same title
        /// key followed by the overall status as a translation key from EnumToTranslatableKey.
        /// </summary>
        private static FormattedResult GetInitializedFormattedResultForRecord(IAquariusResult aquariusResult)
        {
            var result = new FormattedResult();
            result.AppendTitle(new Title { Key = "Aquarius:Results" });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:OverallStatus", Value = EnumToTranslatableKey.GetKey(aquariusResult.overall_status) });
            return result;
        }

        private static FormattedResult GetEthernetTestFormattedResult(string fullPath)
        {
            // The direct cast requires the first resource to be a LarsEthernetRecord; any other
            // type throws InvalidCastException instead of falling back as
            // GetExecutorResultFromResultFile does. The same holds for every formatter below.
            var aquariusResult = (LarsEthernetRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            return GetInitializedFormattedResultForRecord(aquariusResult);
        }

        private static FormattedResult GetUsbTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsUsbRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // An entry with an empty key goes between the status block and the table; the other
            // tabular formatters add the same entry at the same point.
            result.AppendParameter(new Parameter { Key = "" });
            // The header has three columns, and each row below supplies exactly three values in
            // the same order; adding a column means changing both arrays together.
            result.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:UsbPort", "Aquarius:Detection", "Aquarius:Communication" }
            });
            // The typed foreach casts each element, so an element of another type throws; an empty
            // sequence leaves a table with a header and no rows.
            foreach (LarsMainResultUsb mainResult in aquariusResult.sequence_main_result)
            {
                result.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[] { mainResult.usb_port, EnumToTranslatableKey.GetKey(mainResult.detection), EnumToTranslatableKey.GetKey(mainResult.communication) }
                });
            }
            return result;
        }

        private static FormattedResult GetActorBusTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsActorBusComRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            result.AppendParameter(new Parameter { Key = "" });
            result.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:ActorBus", "Aquarius:Detection", "Aquarius:ChipId", "Aquarius:SerialNumber", "Aquarius:ActorType" }
            });
            // One row per actor bus entry; the five values line up with the five header keys, with
            // chip id, serial number and actor type passed through unchanged.
            foreach (LarsMainResultActorBusCom mainResult in aquariusResult.sequence_main_result)
            {
                result.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[] { mainResult.actor_bus, EnumToTranslatableKey.GetKey(mainResult.detection), mainResult.chip_id, mainResult.snr, mainResult.actor_type }
                });
            }
            return result;
        }

        private static FormattedResult GetSensorInputTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsSensorInputComRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            result.AppendParameter(new Parameter { Key = "" });
            result.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:SensorInput", "Aquarius:ChipId", "Aquarius:SerialNumber", "Aquarius:SensorType", "Aquarius:Detection", "Aquarius:SignalCheck" }
            });
            foreach (LarsMainResultSensorInputCom mainResult in aquariusResult.sequence_main_result)
            {
                result.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[] { mainResult.sensor_input, mainResult.chip_id, mainResult.snr, mainResult.sensor_typ ?? string.Empty,
                        EnumToTranslatableKey.GetKey(mainResult.detection), EnumToTranslatableKey.GetKey(mainResult.signal_check)
                    }
                });
            }
            return result;
        }

        private static FormattedResult GetInternalStirrerTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsIntStirrerRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // The boolean is turned into one of two translation keys, so true gives "Aquarius:Yes"
            // and false gives "Aquarius:No".
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:UsageOfSolvent", Value = aquariusResult.usage_of_solvent ? "Aquarius:Yes" : "Aquarius:No" });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:DirectionAntiClockwise", Value = EnumToTranslatableKey.GetKey(aquariusResult.direction_anti_clockwise)  });
            // The three speed results are appended in ascending order of their keys (1, 30, 100),
            // and that is the order they appear in the report.
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:Speed1", Value = EnumToTranslatableKey.GetKey(aquariusResult.speed_1) });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:Speed30", Value = EnumToTranslatableKey.GetKey(aquariusResult.speed_30) });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:Speed100", Value = EnumToTranslatableKey.GetKey(aquariusResult.speed_100) });
            return result;
        }

        private static FormattedResult GetMovePistonTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsDDrivePusherPositionMovementRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // Unlike TranslatableParameter, which is given translation keys, this parameter gets
            // plain text: the cycle count's ToString output, for example "5" for five cycles.
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Cycles", Value = aquariusResult.cycles.ToString() });
            // The drive section follows the cycle count, so the test-specific values come before
            // the shared drive data.
            AddDDriveData(result, aquariusResult.ddrive);
            return result;
        }

        private static FormattedResult GetPistonForceTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsDDrivePistonForceTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ServiceToolSerialNumber", Value = aquariusResult.service_tool_snr });
            // Each measured value is combined with its own unit field by
            // GetMergedValueAndUnitString, and the limits use their own unit fields, so value and
            // limits may carry different units.
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Force", Value = GetMergedValueAndUnitString(aquariusResult.force, aquariusResult.force_unit) });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:UpperLimit", Value = GetMergedValueAndUnitString(aquariusResult.upper_limit, aquariusResult.upper_limit_unit) });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LowerLimit", Value = GetMergedValueAndUnitString(aquariusResult.lower_limit, aquariusResult.lower_limit_unit) });
            // The drive data is appended after the force and limit lines, keeping the measurement
            // block together before the shared drive section.
            AddDDriveData(result, aquariusResult.ddrive);

            return result;
        }

        private static FormattedResult GetPistonStrokeTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsDDrivePistonStrokeTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            result.AppendParameter(new Parameter { Key = "" });
            result.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:Test", "Aquarius:Position", "Aquarius:UpperLimit", "Aquarius:LowerLimit", "Aquarius:Title" }
            });
            foreach (LarsMainResultDDrivePistonStrokeTest mainResult in aquariusResult.sequence_main_result)
            {
                result.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[] {
                        EnumToTranslatableKey.GetKey(mainResult.test),
                        GetMergedValueAndUnitString(mainResult.position, mainResult.position_unit),
                        GetMergedValueAndUnitString(mainResult.upper_limit, mainResult.upper_limit_unit),
                        GetMergedValueAndUnitString(mainResult.lower_limit, mainResult.lower_limit_unit),
                        mainResult.title
                    }
                });
            }
            // The micrometer section comes after the table and before the drive section; swapping
            // these calls swaps their order in the report.
            AddMicrometerData(result, aquariusResult.micrometer);
            AddDDriveData(result, aquariusResult.ddrive);
            return result;
        }

        private static FormattedResult GetPolarizedSensorAdjustmentFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsPolarizedDSensAdjustmentRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // For the adjustment the DVM section comes before the sensor section, the reverse of
            // the functional test below.
            AddDvmData(result, aquariusResult.dvm);
            AddSensorData(result, aquariusResult.sensor);
            // The same helper is called twice with a label key, so new values are listed first and
            // old values second, each under its own heading.
            AddPolarizedSensorAdjustmentData(result, "Aquarius:NewAdjustmentValues", aquariusResult.new_adjustment_values);
            AddPolarizedSensorAdjustmentData(result, "Aquarius:OldAdjustmentValues", aquariusResult.old_adjustment_values);

            return result;
        }

        private static FormattedResult GetPistonHomePositionAdjustmentFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsDDrivePistonHomePositionAdjustmentRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // Same layout as the piston force test, with new and former positions in place of the
            // force, each merged with its own unit before the limits.
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ServiceToolSerialNumber", Value = aquariusResult.service_tool_snr });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:NewPosition", Value = GetMergedValueAndUnitString(aquariusResult.new_position, aquariusResult.new_position_unit) });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:FormerPosition", Value = GetMergedValueAndUnitString(aquariusResult.former_position, aquariusResult.former_position_unit) });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:UpperLimit", Value = GetMergedValueAndUnitString(aquariusResult.upper_limit, aquariusResult.upper_limit_unit) });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LowerLimit", Value = GetMergedValueAndUnitString(aquariusResult.lower_limit, aquariusResult.lower_limit_unit) });
            AddDDriveData(result, aquariusResult.ddrive);
            return result;
        }

        private static FormattedResult GetSensorCommunicationTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsDSensCommunicationTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // The sensor section comes before the status lines, and an empty-key entry separates
            // it from the detection and data integrity statuses that follow.
            AddSensorData(result, aquariusResult.sensor);
            result.AppendParameter(new Parameter { Key = "" });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:DetectionStatus", Value = EnumToTranslatableKey.GetKey(aquariusResult.detection_status) });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:DataIntegrityStatus", Value = EnumToTranslatableKey.GetKey(aquariusResult.data_integrity_status) });
            return result;
        }

        private static FormattedResult GetSensorFunctionalTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsPolarizedDSensFunctionalTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            AddSensorData(result, aquariusResult.sensor);
            AddDvmData(result, aquariusResult.dvm);
            return result;
        }

        private static FormattedResult GetSensorCableTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsSensorCableFunctionalTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // Identity values go in as plain text, while the two statuses after them go in as
            // translation keys.
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SensorInput", Value = aquariusResult.sensor_input });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ChipId", Value = aquariusResult.chip_id });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SerialNumber", Value = aquariusResult.snr });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:CommunicationStatus", Value = EnumToTranslatableKey.GetKey(aquariusResult.communication_status) });
            result.AppendParameter(new TranslatableParameter { Key = "Aquarius:SignalCheckStatus", Value = EnumToTranslatableKey.GetKey(aquariusResult.signal_check_status) });
            // The duration is written with ToString, so its text depends on how the value's type
            // formats itself.
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TestDurationSeconds", Value = aquariusResult.test_duration_seconds.ToString() });            
            return result;
        }

        private static FormattedResult GetRinseBuretteTestFormattedResult(string fullPath)
        {
            var aquariusResult = (LarsDDriveRinseBuretteRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            // The cycle count and empty mode are both written as ToString text rather than passed
            // through EnumToTranslatableKey.
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Cycles", Value = aquariusResult.cycles.ToString() });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:EmptyMode", Value = aquariusResult.empty_mode.ToString() });
            // The drive section comes before the burette section here, which is the same order the
            // DDrive RFID formatter produces.
            AddDDriveData(result, aquariusResult.ddrive);
            AddBuretteData(result, aquariusResult.burette);
            return result;
        }

        private static FormattedResult GetBuretteRfidTestFormattedResult(string fullPath)
        {
            // The burette RFID report holds only the status block and the drive section; the
            // burette field of the same record is not used here.
            var aquariusResult = (LarsDDriveBuretteRfidTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            AddDDriveData(result, aquariusResult.ddrive);
            return result;
        }

        private static FormattedResult GetDDriveRfidTestFormattedResult(string fullPath)
        {
            // The file is loaded here for the burette section, then loaded again inside
            // GetBuretteRfidTestFormattedResult; both reads must yield a
            // LarsDDriveBuretteRfidTestRecord.
            var aquariusResult = (LarsDDriveBuretteRfidTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            // Building on the burette RFID formatter gives title, status and drive section first,
            // and the burette section is then appended after them.
            var result = GetBuretteRfidTestFormattedResult(fullPath);
            AddBuretteData(result, aquariusResult.burette);
            return result;
        }

        private static FormattedResult GetLockingMechanismTestFormattedResult(string fullPath)
        {
            // The locking mechanism record is reported like the burette RFID test: the status
            // block followed by the drive section, with no test-specific parameters.
            var aquariusResult = (LarsDDriveLockingMechanismTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            var result = GetInitializedFormattedResultForRecord(aquariusResult);
            AddDDriveData(result, aquariusResult.ddrive);
            return result;
        }
        #endregion
    }
}
