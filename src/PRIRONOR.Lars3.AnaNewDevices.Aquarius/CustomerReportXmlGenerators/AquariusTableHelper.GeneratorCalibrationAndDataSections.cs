/*
 * Fills a FormattedResult with report sections by appending titles, key/value parameters and
 * fixed-width tables in the order they should appear. The one public method loads a PdkDb file and
 * reads its first resource as a generator calibration record. It combines that record with the
 * multimeter data passed in to build device, test-equipment and multimeter blocks, then a 10×6
 * table of measured generator currents when the stored sequences are complete. The private helpers
 * each append one titled section for a single device or test record to a FormattedResult they are
 * given, and leave the order of sections to their caller. Enum fields are turned into translation
 * keys with EnumToTranslatableKey.GetKey and appended as TranslatableParameter, while plain
 * strings and numbers are appended as TranslatableParameterKeyOnly.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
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
        /// Builds the full generator-interface calibration report from the file at fullPath plus
        /// live multimeter data, and returns it whether or not the results table could be built.
        /// Sections are appended strictly in call order, so moving an Append call moves that block
        /// in the report.
        /// </summary>
        public static FormattedResult GetCalibrateGeneratorInterfaceFormattedResult(
            string fullPath,
            string titratorSerialNumber,
            MultiMeterData multiMeterData)
        {
            // The record comes from the stored file, while the multimeter serial, model and DC
            // voltage values below come from multiMeterData, so one report mixes both sources.
            var loadedPdkDb = PdkDbUtility.LoadPdkDb(fullPath);
            // The first resource must be a LarsCoulGeneratorCalibrationRecord, otherwise this
            // explicit cast throws InvalidCastException before anything is appended.
            var record =
                (LarsCoulGeneratorCalibrationRecord)loadedPdkDb.resources[0];

            // The record-specific header comes from GetInitializedFormattedResultForRecord, and
            // every later Append adds to the end of that result.
            var formattedResult = GetInitializedFormattedResultForRecord(record);
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:DeviceInformation"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:CoulometerBoardSerialNumber",
                Value = record.coul_board.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:CoulometerBoardBoardSerialNumber",
                Value = record.coul_board.board_snr,
            });
            // The short date follows the current culture's format, while the time is forced to
            // 24-hour "HH:mm", so a begin time of 2:05 PM prints as 14:05 in any culture.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:TestDate",
                Value =
                    record.begin_date_time.ToShortDateString() + " " + record.begin_date_time.ToString("HH:mm"),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SoftwareVersion",
                Value = record.coul_board.sw_version,
            });
            // The titrator serial and software here are read from the record's titrator, not from
            // the titratorSerialNumber argument.
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:TestEquipment"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:TitratorSerialNumber",
                Value = record.titrator.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:TitratorSoftware",
                Value = record.titrator.sw_version,
            });
            // A Parameter with an empty key is appended as a separator between the titrator
            // entries and the multimeter entries that follow.
            formattedResult.AppendParameter(new Parameter() {Key = ""});
            // This call reads the multimeter's identity from the digital multimeter data passed
            // in, so serial and model describe the meter used now rather than anything stored in
            // the file.
            MultiMeterRecord multiMeterRecord = multiMeterData.DigitalMultiMeterData.GetMultiMeterRecord();
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DmmSnr",
                Value = multiMeterRecord.SerialNumber
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DmmModel",
                Value = multiMeterRecord.Model
            });

            // The keys and values lists are parallel: both are filled in the same branch, so index
            // i of the header always labels index i of the row.
            var keys = new List<string>();
            var values = new List<string>();
            // Only properties that are CalibrationToolSingleStringProperty contribute a column,
            // and any other property type is skipped. If none match, an empty header and an empty
            // row are still appended.
            foreach (IValidatableDataProperty property in multiMeterData.DCVoltageAccuracyData.Properties)
            {
                var singleProperty = property as CalibrationToolSingleStringProperty;
                if (singleProperty != null)
                {
                    keys.Add(singleProperty.PropertyNameKey);
                    // NewValue is the value shown, so the table reports what was entered or
                    // measured for each DC voltage property, under its PropertyNameKey.
                    values.Add(singleProperty.NewValue);
                }
            }

            // The DC voltage accuracy block is one header row plus exactly one data row of
            // equal-width columns.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText {Keys = keys.ToArray()});
            formattedResult.AppendTableRow(new TableRowFixedEqualWidth {Values = values.ToArray()});

            // A second empty-key separator parts the accuracy table from the results section, and
            // it is appended even when the method returns early just below.
            formattedResult.AppendParameter(new Parameter() {Key = ""});

            // Check for incomplete legacy data
            if (record.sequence_main_result.Length < 6 ||
                record.sequence_main_result[0].measured_values.Length < 10 ||
                record.sequence_main_result[1].measured_values.Length < 10 ||
                record.sequence_main_result[2].measured_values.Length < 10 ||
                record.sequence_main_result[3].measured_values.Length < 10 ||
                record.sequence_main_result[4].measured_values.Length < 10 |
                record.sequence_main_result[5].measured_values.Length < 10)
            {
                // Returning here yields a report with device, equipment and multimeter blocks but
                // no Results title or table. The guard also ensures the loops below can index
                // sequences 0–5 and measurements 0–9 without going out of range.
                return formattedResult;
            }

            

            // The results table is added only when at least 6 sequence results each hold at least
            // 10 measured values. Entries beyond those counts are not shown.
            formattedResult.AppendTitle(new Title() { Key = "Aquarius:Results" });
            // The first header row labels the seven columns: a set-current caption over the
            // row-number column, then the set currents 0, 50, 100, 200, 300 and 400 as literal
            // keys.
            formattedResult.AppendTableHeader(
                new TableHeaderFixedEqualWidthBigTextWide
                {
                    Keys =
                        new[] { "Aquarius:SetCurrentMA", "0", "50", "100", "200", "300", "400" }
                });
            // The second header row leaves the row-number column blank and repeats the
            // DMM-measured caption under each of the six current columns, keeping both header rows
            // seven cells wide.
            formattedResult.AppendTableHeader(
                new TableHeaderFixedEqualWidthBigTextWide
                {
                    Keys =
                        new[]
                        {
                            "",
                            "Aquarius:ValueMeasuredDmmMA", "Aquarius:ValueMeasuredDmmMA", "Aquarius:ValueMeasuredDmmMA", "Aquarius:ValueMeasuredDmmMA", "Aquarius:ValueMeasuredDmmMA","Aquarius:ValueMeasuredDmmMA"
                        }
                });

            // One table row is built per measurement index, so the table always has exactly 10
            // data rows.
            for (int i = 0; i < 10; i++)
            {
                var currentTableRow = new List<string>();

                // The first cell is the 1-based measurement number, so measurement index 0 shows
                // as "1".
                currentTableRow.Add($"{(i + 1)}");

                // Column j is read from sequence_main_result[j], so sequence position decides
                // which set-current header the values fall under. For example, row 3 under "50"
                // shows sequence_main_result[1].measured_values[2].measured_generator_current.
                for (int j = 0; j < 6; j++)
                {
                    // The current goes through string interpolation, so it uses the value's
                    // default formatting under the current culture, with no fixed decimals or
                    // unit.
                    currentTableRow.Add($"{record.sequence_main_result[j].measured_values[i].measured_generator_current}");
                }

                formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = currentTableRow.ToArray() });

            }

            return formattedResult;
        }

        /// <summary>
        /// Appends a Results section for a burette calibration: a configuration line, then a
        /// two-column table with one weight per calibration point. testType decides both the
        /// configuration label and the weight column header.
        /// </summary>
        private static void AddBuretteResultSectionToFormattedResult(FormattedResult formattedResult,
            AquariusTest testType, LarsBuretteCalibrationTestPoint[] results)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Results"});

            string configurationKey = string.Empty;

            // The 10/50/100 percent level is taken from testType regardless of whether the test
            // used the normal or the reference burette.
            switch (testType)
            {
                case AquariusTest.CalibrateBurette10Percent:
                case AquariusTest.CalibrateReferenceBurette10Percent:
                    configurationKey = "10%";
                    break;
                case AquariusTest.CalibrateBurette50Percent:
                case AquariusTest.CalibrateReferenceBurette50Percent:
                    configurationKey = "50%";
                    break;
                case AquariusTest.CalibrateBurette100Percent:
                case AquariusTest.CalibrateReferenceBurette100Percent:
                    configurationKey = "100%";
                    // Any testType not listed leaves configurationKey as the empty string, and
                    // that empty key is still appended below.
                    break;
            }

            // The percentage text itself, such as "50%", is used as the parameter key.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly() {Key = configurationKey});

            string weightKey = string.Empty;
            // This second switch picks the weight header by burette kind. For example,
            // CalibrateReferenceBurette50Percent yields "50%" above and "Aquarius:RefBuretteG"
            // here, while CalibrateBurette50Percent yields "Aquarius:SeriesBuretteG".
            switch (testType)
            {
                case AquariusTest.CalibrateBurette10Percent:
                case AquariusTest.CalibrateBurette50Percent:
                case AquariusTest.CalibrateBurette100Percent:
                    weightKey = "Aquarius:SeriesBuretteG";
                    break;
                case AquariusTest.CalibrateReferenceBurette10Percent:
                case AquariusTest.CalibrateReferenceBurette50Percent:
                case AquariusTest.CalibrateReferenceBurette100Percent:
                    weightKey = "Aquarius:RefBuretteG";
                    break;
            }

            // The first header cell is blank because the first column holds the point number, not
            // a label.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText {Keys = new[] {"", weightKey}});
            // Each element of results becomes one row numbered from 1 in array order. An empty
            // array leaves only the header, and a null array throws here after the title and
            // header are already appended.
            for (var i = 0; i < results.Length; i++)
            {
                formattedResult.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[] {$"{(i + 1)}", results[i].weight.ToString()},
                });
            }
        }

        /// <summary>
        /// Appends a micrometer block with connection, serial number and info. Connection is an
        /// enum turned into a translation key, so it is appended as a TranslatableParameter while
        /// the strings are key-only.
        /// </summary>
        private static void AddMicrometerData(FormattedResult formattedResult, LarsMicrometer micrometer)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Micrometer"});
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(micrometer.connection),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = micrometer.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:Info",
                Value = micrometer.info,
            });
        }

        /// <summary>
        /// Appends a D-Drive block with actor bus, connection, chip id and serial number. These
        /// helpers do no null checks, so a null device throws on the first field read, after the
        /// title has been appended.
        /// </summary>
        private static void AddDDriveData(FormattedResult formattedResult, LarsDDrive ddrive)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:DDrive"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ActorBus",
                Value = ddrive.actor_bus,
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(ddrive.connection),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ChipId",
                Value = ddrive.chip_id,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = ddrive.snr,
            });
        }

        /// <summary>
        /// Appends burette identity and configuration. The reference-burette flag and port count
        /// are rendered with ToString, and the volume is joined with its unit by
        /// GetMergedValueAndUnitString.
        /// </summary>
        private static void AddBuretteData(FormattedResult formattedResult, LarsBurette burette)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Burette"});
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(burette.connection),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ChipId",
                Value = burette.chip_id,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = burette.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ReferenceBurette",
                Value = burette.reference_burette.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:Volume",
                Value = GetMergedValueAndUnitString(burette.volume, burette.volume_unit),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:NumberOfPorts",
                Value = burette.number_of_ports.ToString(),
            });
        }

        /// <summary>
        /// Appends a sensor block. The sensor input and sensor type are appended as stored strings,
        /// with no enum translation.
        /// </summary>
        private static void AddSensorData(FormattedResult formattedResult, LarsSensor sensor)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Sensor"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SensorInput",
                Value = sensor.sensor_input,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ChipId",
                Value = sensor.chip_id,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = sensor.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SensorType",
                Value = sensor.sensor_typ,
            });
        }

        /// <summary>
        /// Appends a DVM block with connection, serial number, model and info. Only the connection
        /// goes through EnumToTranslatableKey.GetKey.
        /// </summary>
        private static void AddDvmData(FormattedResult formattedResult, LarsDvm dvm)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Dvm"});
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(dvm.connection),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = dvm.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:Model",
                Value = dvm.model,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:Info",
                Value = dvm.info,
            });
        }

        /// <summary>
        /// Appends the full coulometer board block, seven entries in all. The generator report
        /// above shows only a few of these fields, under its own device-information title.
        /// </summary>
        private static void AddCoulBoardData(FormattedResult formattedResult, LarsCoulBoard coul_board)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:CoulometerBoard"});
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(coul_board.connection),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ChipId",
                Value = coul_board.chip_id,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ActorBus",
                Value = coul_board.actor_bus,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = coul_board.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:BoardSerialNumber",
                Value = coul_board.board_snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:BoardRevisionNumber",
                Value = coul_board.board_rev,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SoftwareVersion",
                Value = coul_board.sw_version,
            });
        }

        /// <summary>
        /// Appends a titrator block with serial number, type info and software version, all as
        /// key-only strings.
        /// </summary>
        private static void AddTitratorData(FormattedResult formattedResult, LarsTitrator titrator)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Titrator"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = titrator.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:TypeInfo",
                Value = titrator.type_info,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SoftwareVersion",
                Value = titrator.sw_version,
            });
        }

        /// <summary>
        /// Appends a service-tool block. Chip id comes before connection here, unlike most device
        /// helpers, and the report follows this append order.
        /// </summary>
        private static void AddServiceToolData(FormattedResult formattedResult, LarsServiceTool service_tool)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:ServiceTool"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ChipId",
                Value = service_tool.chip_id,
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(service_tool.connection),
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = service_tool.snr,
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:TypeInfo",
                Value = service_tool.type_info,
            });
        }

        /// <summary>
        /// Appends one entry per backlight level tested (100, 50 and 0 percent). Each outcome is an
        /// enum value shown through its translation key.
        /// </summary>
        private static void AddBacklightTestData(FormattedResult formattedResult,
            LarsBacklightTestRecord backlight)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Backlight"});
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Backlight100Percent",
                Value = EnumToTranslatableKey.GetKey(backlight.backlight_100)
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Backlight50Percent",
                Value = EnumToTranslatableKey.GetKey(backlight.backlight_50),
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Backlight0Percent",
                Value = EnumToTranslatableKey.GetKey(backlight.backlight_0)
            });
        }

        /// <summary>
        /// Appends one entry per status-light colour, in the order red, green, yellow, blue. Each
        /// outcome is an enum value mapped to a translation key.
        /// </summary>
        private static void AddStatusLightTestData(FormattedResult formattedResult, LarsStatuslightTestRecord statusLight)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:StatusLight"});
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Red",
                Value = EnumToTranslatableKey.GetKey(statusLight.red)
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Green",
                Value = EnumToTranslatableKey.GetKey(statusLight.green)
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Yellow",
                Value = EnumToTranslatableKey.GetKey(statusLight.yellow)
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Blue",
                Value = EnumToTranslatableKey.GetKey(statusLight.blue)
            });
        }

        /// <summary>
        /// The title key comes from the caller, so the same eight DAC and ADC adjustment values can
        /// appear under different headings. Each value is written with ToString and so follows the
        /// current culture's number format.
        /// </summary>
        private static void AddPolarizedSensorAdjustmentData(FormattedResult formattedResult, string titleKey,
            PolarizedDSensAdjustmentValues adjustmentValues)
        {
            formattedResult.AppendTitle(new Title() {Key = titleKey});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DacAdjOffsetIpol",
                Value = adjustmentValues.dac_adj_offset_ipol.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DacAdjGainIpolV",
                Value = adjustmentValues.dac_adj_gain_ipol_v.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DacAdjOffsetUpol",
                Value = adjustmentValues.dac_adj_offset_upol.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DacAdjGainUpolV",
                Value = adjustmentValues.dac_adj_gain_upol_v.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:AdcOffsetCh0",
                Value = adjustmentValues.adc_offset_ch0.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:AdcGainCh0",
                Value = adjustmentValues.adc_gain_ch0.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:AdcOffsetCh1",
                Value = adjustmentValues.adc_offset_ch1.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:AdcGainCh1",
                Value = adjustmentValues.adc_gain_ch1.ToString()
            });
        }

        /// <summary>
        /// Appends a KF dosing-pump block with the same fields as the D-Drive block, under its own
        /// title key.
        /// </summary>
        private static void AddDPumpKFData(FormattedResult formattedResult, LarsDPumpKF dPump)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:DPumpKfTitle"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ActorBus",
                Value = dPump.actor_bus
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:Connection",
                Value = EnumToTranslatableKey.GetKey(dPump.connection)
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:ChipId",
                Value = dPump.chip_id
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:SerialNumber",
                Value = dPump.snr
            });
        }

        /// <summary>
        /// Appends the spindle-compensation limits. The dummy key and replicate count are shown
        /// as-is, and the two limit values are each merged with a unit by
        /// GetMergedValueAndUnitString.
        /// </summary>
        private static void AddSpindleCompensationAdjustmentLimitsData(FormattedResult formattedResult,
            LarsSpindleCompensationAdjustmentLimitsRecord adjustmentLimits)
        {
            formattedResult.AppendTitle(new Title() {Key = "Aquarius:Limits"});
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DummyKey",
                Value = adjustmentLimits.dummy_key
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:NumberOfReplicates",
                Value = adjustmentLimits.number_of_replicates.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Aquarius:MaxAbsStdDev",
                Value = GetMergedValueAndUnitString(adjustmentLimits.max_abs_std_dev,
                    adjustmentLimits.max_rel_std_dev_unit)
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:MaxAdjustmentTolerance",
                Value = GetMergedValueAndUnitString(adjustmentLimits.max_adjustment_tolerance,
                    adjustmentLimits.max_adjustment_tolerance_unit)
            });
        }

        /// <summary>
        /// Appends ten piston-force adjustment limit entries under a Limits title, which is the
        /// same title key the spindle-compensation helper uses. The numeric limits are written with
        /// ToString and carry no unit, unlike the spindle-compensation limits.
        /// </summary>
        private static void AddPistonForceAdjustmentLimitsData(FormattedResult formattedResult,
            LarsDDrivePistonForceAdjustmentLimitsRecord adjustmentLimits)
        {
            formattedResult.AppendTitle(new Title() { Key = "Aquarius:Limits" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:DummyKey",
                Value = adjustmentLimits.dummy_key
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:LowerLimitForce",
                Value = adjustmentLimits.lower_limit_force.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:UpperLimitForce",
                Value = adjustmentLimits.upper_limit_force.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:LowerLimitPosition",
                Value = adjustmentLimits.lower_limit_pos.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:UpperLimitPosition",
                Value = adjustmentLimits.upper_limit_pos.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:AdjustmentTargetForce",
                Value = adjustmentLimits.adjustment_target_force.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:PreTestToleranceForce",
                Value =adjustmentLimits.pre_test_tolerance_force.ToString()
            });
            // The replicate count sits between the force and position limits above and the
            // adjustment limits below, so reordering these calls changes the printed order.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:NumberOfReplicates",
                Value = adjustmentLimits.number_of_replicates.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:LowerAdjustmentLimit",
                Value = adjustmentLimits.lower_adjustment_limit.ToString()
            });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly()
            {
                Key = "Aquarius:UpperAdjustmentLimit",
                Value = adjustmentLimits.upper_adjustment_limit.ToString()
            });
        }
    }
}
