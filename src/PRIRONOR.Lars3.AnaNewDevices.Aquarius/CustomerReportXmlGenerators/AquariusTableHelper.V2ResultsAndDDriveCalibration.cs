/*
 * Builds customer-report FormattedResult objects for Aquarius service results: generator electrode
 * and cable tests, terminal and D-pump checks, spindle, piston-force and generator adjustments,
 * and D-drive piston calibration. Every method loads a PDK database from a file path, casts
 * resources[0] to the one record type it expects, and gets a FormattedResult from
 * GetInitializedFormattedResultForRecord. It then appends equipment blocks through the class's
 * Add...Data helpers, followed by its own parameters and tables. Entries are appended one after
 * another, so the call order in each method is the order of the report. The two public D-drive
 * calibration methods also take a titrator serial number and micrometer data from the caller, and
 * they differ only in how the results table is built.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public static partial class AquariusTableHelper
    {

        /// <summary>
        /// Formats a generator electrode interface test. The coulometric board, titrator and
        /// service tool blocks come first, then an empty-key parameter, then the record's own
        /// values: impedance and the two internal voltages, two status enums and the two test
        /// durations. Each value with a unit goes through GetMergedValueAndUnitString together with
        /// its matching *_unit field, so swapping a pair would print a value with the wrong unit.
        /// </summary>
        private static FormattedResult GetGeneratorElectrodeInterfaceTestFormattedResult(string fullPath)
        {
            // Only resources[0] is read. The explicit cast throws InvalidCastException when the
            // file holds another record type, and an empty resources collection throws on
            // indexing, so the path must point at a file of this test kind. The same rule holds
            // for every loader in this class.
            CoulGeneratorFunctionalTestRecord record = (CoulGeneratorFunctionalTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            // Every later append goes onto the result returned here, so the initialized content
            // stays ahead of the blocks added below.
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            // Equipment blocks are appended in board, titrator, service tool order, and the report
            // shows them in that order.
            AddCoulBoardData(formattedRecord, record.coul_board);
            AddTitratorData(formattedRecord, record.titrator);
            AddServiceToolData(formattedRecord, record.service_tool);

            // An empty-key parameter sits between the equipment blocks and the measured values;
            // most methods below repeat this pattern.
            formattedRecord.AppendParameter(new Parameter { Key = "" });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Impedance", Value = GetMergedValueAndUnitString(record.impedance, record.impedance_unit) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:InternalGeneratorVoltage", Value = GetMergedValueAndUnitString(record.internal_generator_voltage, record.internal_generator_voltage_unit) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:InternalSupplyVoltage", Value = GetMergedValueAndUnitString(record.internal_supply_voltage, record.internal_supply_voltage_unit) });

            // Status enums pass through EnumToTranslatableKey.GetKey and are appended as
            // TranslatableParameter. The merged value-and-unit strings use
            // TranslatableParameterKeyOnly instead.
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:CommunicationStatus", Value = EnumToTranslatableKey.GetKey(record.communication_status) });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:SignalCheckStatus", Value = EnumToTranslatableKey.GetKey(record.signal_check_status) });

            // Durations are merged with their own unit fields in the same way as the measured
            // values above.
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CommunicationTestDuration", Value = GetMergedValueAndUnitString(record.communication_test_duration, record.communication_test_duration_unit) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SignalCheckTestDuration", Value = GetMergedValueAndUnitString(record.signal_check_test_duration, record.signal_check_test_duration_unit) });

            return formattedRecord;
        }

        /// <summary>
        /// Same layout as the electrode interface test without the internal generator and supply
        /// voltages. The cable record contributes impedance, the two statuses and the two
        /// durations.
        /// </summary>
        private static FormattedResult GetGeneratorInterfaceCableTestFormattedResult(string fullPath)
        {
            CoulGeneratorCableFunctionalTestRecord record = (CoulGeneratorCableFunctionalTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            AddCoulBoardData(formattedRecord, record.coul_board);
            AddTitratorData(formattedRecord, record.titrator);
            AddServiceToolData(formattedRecord, record.service_tool);

            formattedRecord.AppendParameter(new Parameter { Key = "" });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Impedance", Value = GetMergedValueAndUnitString(record.impedance, record.impedance_unit) });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:CommunicationStatus", Value = EnumToTranslatableKey.GetKey(record.communication_status) });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:SignalCheckStatus", Value = EnumToTranslatableKey.GetKey(record.signal_check_status) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CommunicationTestDuration", Value = GetMergedValueAndUnitString(record.communication_test_duration, record.communication_test_duration_unit) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SignalCheckTestDuration", Value = GetMergedValueAndUnitString(record.signal_check_test_duration, record.signal_check_test_duration_unit) });

            return formattedRecord;
        }

        /// <summary>
        /// Terminal test report. It appends the titrator block, then the display and touch results,
        /// the backlight and status light blocks from their helpers, and sound after a second
        /// empty-key parameter. No coulometric board or service tool data is added.
        /// </summary>
        private static FormattedResult GetTerminalV2TestFormattedResult(string fullPath)
        {
            LarsTerminalTestRecord record = (LarsTerminalTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            AddTitratorData(formattedRecord, record.titrator);
            formattedRecord.AppendParameter(new Parameter { Key = "" });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:Display", Value = EnumToTranslatableKey.GetKey(record.display) });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:Touch", Value = EnumToTranslatableKey.GetKey(record.touch) });
            // Backlight and status light results are appended by their own helpers, so their rows
            // land between touch and the second empty-key parameter.
            AddBacklightTestData(formattedRecord, record.backlight);
            AddStatusLightTestData(formattedRecord, record.statuslight);
            formattedRecord.AppendParameter(new Parameter { Key = "" });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:Sound", Value = EnumToTranslatableKey.GetKey(record.sound) });

            return formattedRecord;
        }

        /// <summary>
        /// D-pump test report with no equipment header blocks. Pump and drain statuses come first,
        /// then AddDPumpKFData appends the record's dpumpkf data after them.
        /// </summary>
        private static FormattedResult GetDPumpV2TestFormattedResult(string fullPath)
        {
            LarsDPumpKFTestRecord record = (LarsDPumpKFTestRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:Pump", Value = EnumToTranslatableKey.GetKey(record.pump) });
            formattedRecord.AppendParameter(new TranslatableParameter { Key = "Aquarius:Drain", Value = EnumToTranslatableKey.GetKey(record.drain) });
            AddDPumpKFData(formattedRecord, record.dpumpkf);
            return formattedRecord;
        }

        /// <summary>
        /// Spindle compensation adjustment. The D-drive and micrometer blocks come first, then the
        /// service tool serial number. This record stores that number as a plain string in
        /// service_tool_snr rather than as a service tool block. The adjustment and absolute
        /// standard deviation with units follow, and the limits block comes last.
        /// </summary>
        private static FormattedResult GetSpindleCompensationV2AdjustmentFormattedResult(string fullPath)
        {
            LarsSpindleCompensationAdjustmentRecord record = (LarsSpindleCompensationAdjustmentRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            AddDDriveData(formattedRecord, record.ddrive);
            AddMicrometerData(formattedRecord, record.micrometer);

            formattedRecord.AppendParameter(new Parameter { Key = "" });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ServiceToolSerialNumber", Value = record.service_tool_snr });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SpindleAdjustment", Value = GetMergedValueAndUnitString(record.spindle_adjustment, record.spindle_adjustment_unit) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:AbsoluteStandardDeviation", Value = GetMergedValueAndUnitString(record.abs_std_dev, record.abs_std_dev_unit) });

            // Limits come after the measured values, so they end the report.
            AddSpindleCompensationAdjustmentLimitsData(formattedRecord, record.limits);
            return formattedRecord;
        }

        /// <summary>
        /// Piston force adjustment follows the spindle layout without micrometer data: D-drive
        /// block, service tool serial string, force adjustment with unit, then the limits block.
        /// </summary>
        private static FormattedResult GetPistonForceV2AdjustmentFormattedResult(string fullPath)
        {
            LarsDDrivePistonForceAdjustmentRecord record = (LarsDDrivePistonForceAdjustmentRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            AddDDriveData(formattedRecord, record.ddrive);

            formattedRecord.AppendParameter(new Parameter { Key = "" });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ServiceToolSerialNumber", Value = record.service_tool_snr });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ForceAdjustment", Value = GetMergedValueAndUnitString(record.force_adjustment, record.force_adjustment_unit) });

            AddPistonForceAdjustmentLimitsData(formattedRecord, record.limits);
            return formattedRecord;
        }

        /// <summary>
        /// Generator interface adjustment report. Besides four equipment blocks and two
        /// temperatures with limits, it adds a table with one row per entry in adjustment_results.
        /// </summary>
        private static FormattedResult GetGeneratorInterfaceAdjustmentFormattedResult(string fullPath)
        {
            LarsCoulGeneratorAdjustmentResultRecord record = (LarsCoulGeneratorAdjustmentResultRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult formattedRecord = GetInitializedFormattedResultForRecord(record);

            // Unlike the functional tests, a DVM block is inserted between the coulometric board
            // and the titrator.
            AddCoulBoardData(formattedRecord, record.coul_board);
            AddDvmData(formattedRecord, record.dvm);
            AddTitratorData(formattedRecord, record.titrator);
            AddServiceToolData(formattedRecord, record.service_tool);

            formattedRecord.AppendParameter(new Parameter { Key = "" });
            // Each temperature is merged with its own unit field; the two are not combined.
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Temperature1", Value = GetMergedValueAndUnitString(record.temperature1, record.temperature1_unit) });
            formattedRecord.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Temperature2", Value = GetMergedValueAndUnitString(record.temperature2, record.temperature2_unit) });

            // The limits block is followed by another empty-key parameter before the results table
            // starts.
            AddCoulGeneratorAdjustmentLimitsData(formattedRecord, record.limits);
            formattedRecord.AppendParameter(new Parameter { Key = "" });


            // Keep the seven header keys and the seven row values below in the same order, so each
            // value stays under its key.
            formattedRecord.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:Index", "Aquarius:Status", "Aquarius:GeneratorCurrentMode",
                    "Aquarius:GeneratorCurrent", "Aquarius:GeneratorFormerCurrent", "Aquarius:GeneratorTargetCurrent", "Aquarius:RelStdDev"}
            });
            // adjustment_results must not be null. An empty array leaves a header with no rows.
            // Rows follow array order, not the index field, so a record holding indexes 3 then 1
            // lists 3 first.
            for (int i = 0; i < record.adjustment_results.Length; i ++)
            {
                LarsCoulGeneratorAdjustmentResults adjResult = record.adjustment_results[i];
                // Unlike the status parameters above, status and current mode here go through
                // GetEnumStringName rather than EnumToTranslatableKey.GetKey, and index is printed
                // with plain ToString.
                formattedRecord.AppendTableRow(new TableRowFixedEqualWidth()
                {
                    Values = new[]
                    {
                        adjResult.index.ToString(),
                        GetEnumStringName(adjResult.status),
                        GetEnumStringName(adjResult.generator_current_mode),
                        GetMergedValueAndUnitString(adjResult.generator_current, adjResult.generator_current_unit),
                        GetMergedValueAndUnitString(adjResult.generator_former_current, adjResult.generator_former_current_unit),
                        GetMergedValueAndUnitString(adjResult.generator_target_current, adjResult.generator_target_current_unit),
                        GetMergedValueAndUnitString(adjResult.rel_std_dev, adjResult.rel_std_dev_unit)
                    }
                });
            }

            return formattedRecord;
        }

        /// <summary>
        /// Builds the D-drive piston calibration report in three parts: device information, test
        /// equipment with the micrometer and its reference data, and, when a main result exists, a
        /// table of measured positions. titratorSerialNumber comes from the caller, while titrator
        /// software comes from the record. micrometerData must be non-null, with MicrometerMainData
        /// and MicrometerReferenceData set.
        /// </summary>
        public static FormattedResult GetCalibrateDDriveFormattedResult(string fullPath, string titratorSerialNumber,
          MicrometerData micrometerData)
        {
            LarsDDrivePistonCalibrationRecord record = (LarsDDrivePistonCalibrationRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult ret = GetInitializedFormattedResultForRecord(record);

            // Unlike the private formatters, this method adds no equipment helper blocks. It
            // writes titled sections itself.
            ret.AppendTitle(new Title { Key = "Aquarius:DeviceInformation" });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:SerialNumber",
                Value = record.ddrive.snr
            });
            // Date and time are joined with one space. The date uses the current culture's short
            // format and the time a 24-hour HH:mm pattern, so 14:05 prints as 14:05 after the
            // short date and seconds are dropped.
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:TestDate",
                Value = record.begin_date_time.ToShortDateString() + " " + record.begin_date_time.ToString("HH:mm")
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:SoftwareVersion",
                Value = record.ddrive_sw
            });

            ret.AppendTitle(new Title { Key = "Aquarius:TestEquipment" });
            // The titrator serial number is the caller's argument, not a record field, so it
            // appears exactly as passed in.
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:TitratorSerialNumber",
                Value = titratorSerialNumber
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:TitratorSoftware",
                Value = record.titrator_sw
            });
            ret.AppendParameter(new Parameter { Key = "" });

            // Micrometer
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerSnr",
                Value = record.micrometer.snr
            });

            // The micrometer serial number above is taken from the stored record. Model, supplier,
            // certificate number and last calibration date come from the caller's micrometerData,
            // and the two sources are not checked against each other here.
            MicrometerRecord mikroRecord = micrometerData.MicrometerMainData.GetMicrometerRecord();

            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerModel",
                Value = mikroRecord.Model
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerManufacturer",
                Value = mikroRecord.Supplier
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:CertificateNumber",
                Value = mikroRecord.CertificateNumber
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:LastCalibrationDate",
                Value = mikroRecord.LastCertificationDate.ToShortDateString()
            });

            // This parameter is appended with an empty value; the reference data itself follows as
            // a one-row table.
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerRefData",
                Value = ""
            });

            // Both lists start with an empty string, so the table's first column is empty in both
            // header and row. Each later column pairs a property name key with its NewValue. With
            // two string properties, the header becomes empty, key1, key2 and the row becomes
            // empty, value1, value2.
            List<string> headers = new List<string> { "" };
            List<string> values = new List<string> { "" };
            foreach (IValidatableDataProperty property in micrometerData.MicrometerReferenceData.Properties)
            {
                // The as-cast yields null for any property that is not a
                // CalibrationToolSingleStringProperty, and such properties are skipped. Header and
                // row therefore grow together and keep equal length.
                CalibrationToolSingleStringProperty textProperty = property as CalibrationToolSingleStringProperty;
                if (textProperty != null)
                {
                    headers.Add(textProperty.PropertyNameKey);
                    values.Add(textProperty.NewValue);
                }
            }

            // The header and single row are built from the two lists after the loop, so an absence
            // of string properties still emits a one-column table.
            ret.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = headers.ToArray()
            });
            ret.AppendTableRow(new TableRowFixedEqualWidth
            {
                Values = values.ToArray()
            });
            // The adaptor serial number is the last equipment entry and is written even when no
            // results follow.
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerAdaptorSnr",
                Value = record.micrometer_adapter_snr
            });

            // With no main result, the report ends here without the Results title. Otherwise only
            // sequence_main_result[0] is used, and any further sequences are ignored.
            if (record.sequence_main_result == null || record.sequence_main_result.Length < 1)
            {
                return ret;
            }

            ret.AppendTitle(new Title { Key = "Aquarius:Results" });
            // Stroke length is printed with the default ToString of its type, with no unit
            // appended.
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:StrokeLengthMm",
                Value = record.sequence_main_result[0].stroke_length.ToString()
            });
            ret.AppendParameter(new Parameter { Key = "" });

            // The first column is the dispense percentage; each numbered column holds one measured
            // position per row.
            ret.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:DispensePercent", "1", "2", "3", "4", "5" }
            });
            // Always writes ten rows and reads test_point as five consecutive blocks of ten, one
            // block per column, so test_point needs at least 50 entries or indexing throws. For
            // point 2, the row shows 30.00 and the positions at indexes 2, 12, 22, 32 and 42.
            for (int point = 0; point < 10; point++)
            {
                // Row percentage runs from 10 to 100 in steps of 10. The "{0}.00" format appends a
                // literal .00, so 40 prints as 40.00 whatever the culture.
                int dispenseValue = (point + 1) * 10;
                // Re-read on each pass, but it is always the same first sequence result.
                LarsDDrivePistonCalibrationParameters resultVar = record.sequence_main_result[0];
                ret.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[]
                    {String.Format("{0}.00", dispenseValue), resultVar.test_point[point].measured_position.ToString(),
                        resultVar.test_point[point+10].measured_position.ToString(), resultVar.test_point[point+20].measured_position.ToString(),
                        resultVar.test_point[point+30].measured_position.ToString(), resultVar.test_point[point+40].measured_position.ToString()}
                });

            }
            return ret;
        }

        /// <summary>
        /// Same report as GetCalibrateDDriveFormattedResult up to the micrometer adaptor serial
        /// number. Only the results table differs: each test point gets its own row with a single
        /// measured position, instead of five blocks of ten.
        /// </summary>
        public static FormattedResult GetCalibrateDDriveFormattedResultMiracal(string fullPath, string titratorSerialNumber,
           MicrometerData micrometerData)
        {
            // The file's first resource must be a LarsDDrivePistonCalibrationRecord, as in the
            // other calibration method.
            LarsDDrivePistonCalibrationRecord record = (LarsDDrivePistonCalibrationRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];
            FormattedResult ret = GetInitializedFormattedResultForRecord(record);

            ret.AppendTitle(new Title { Key = "Aquarius:DeviceInformation" });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:SerialNumber",
                Value = record.ddrive.snr
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:TestDate",
                Value = record.begin_date_time.ToShortDateString() + " " + record.begin_date_time.ToString("HH:mm")
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:SoftwareVersion",
                Value = record.ddrive_sw
            });

            ret.AppendTitle(new Title { Key = "Aquarius:TestEquipment" });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:TitratorSerialNumber",
                Value = titratorSerialNumber
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:TitratorSoftware",
                Value = record.titrator_sw
            });
            ret.AppendParameter(new Parameter { Key = "" });

            // Micrometer
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerSnr",
                Value = record.micrometer.snr
            });

            // As in the other calibration method, micrometer details come from micrometerData
            // rather than from the record.
            MicrometerRecord mikroRecord = micrometerData.MicrometerMainData.GetMicrometerRecord();

            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerModel",
                Value = mikroRecord.Model
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerManufacturer",
                Value = mikroRecord.Supplier
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:CertificateNumber",
                Value = mikroRecord.CertificateNumber
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:LastCalibrationDate",
                Value = mikroRecord.LastCertificationDate.ToShortDateString()
            });

            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerRefData",
                Value = ""
            });

            // The reference data table is built the same way: a leading empty column, then one
            // column per single-string property, with non-string properties skipped.
            List<string> headers = new List<string> { "" };
            List<string> values = new List<string> { "" };
            foreach (IValidatableDataProperty property in micrometerData.MicrometerReferenceData.Properties)
            {
                CalibrationToolSingleStringProperty textProperty = property as CalibrationToolSingleStringProperty;
                if (textProperty != null)
                {
                    headers.Add(textProperty.PropertyNameKey);
                    values.Add(textProperty.NewValue);
                }
            }

            ret.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = headers.ToArray()
            });
            ret.AppendTableRow(new TableRowFixedEqualWidth
            {
                Values = values.ToArray()
            });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:MicrometerAdaptorSnr",
                Value = record.micrometer_adapter_snr
            });

            // Early return when there is no main result. The table loop below relies on
            // sequence_main_result[0] existing.
            if (record.sequence_main_result == null || record.sequence_main_result.Length < 1)
            {
                return ret;
            }

            ret.AppendTitle(new Title { Key = "Aquarius:Results" });
            ret.AppendParameter(new TranslatableParameterKeyOnly
            {
                Key = "Aquarius:StrokeLengthMm",
                Value = record.sequence_main_result[0].stroke_length.ToString()
            });
            ret.AppendParameter(new Parameter { Key = "" });

            ret.AppendTableHeader(new TableHeaderFixedEqualWidthBigText
            {
                Keys = new[] { "Aquarius:DispensePercent", "1", "2", "3", "4", "5" }
            });
            // Row count follows the length of test_point, so any number of points works. Zero
            // points leave just the header. test_point must not be null.
            for (int point = 0; point < record.sequence_main_result[0].test_point.Length; point++)
            {
                // The percentage comes from the row position only: point 0 gives 10.00, point 9
                // gives 100.00, and a twelfth point would give 120.00.
                int dispenseValue = (point + 1) * 10;
                LarsDDrivePistonCalibrationParameters resultVar = record.sequence_main_result[0];
                // Each row carries two values: the percentage and the measured position at the
                // same index.
                ret.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[]
                    {String.Format("{0}.00", dispenseValue), resultVar.test_point[point].measured_position.ToString()}
                });

            }
            return ret;
        }
    }
}
