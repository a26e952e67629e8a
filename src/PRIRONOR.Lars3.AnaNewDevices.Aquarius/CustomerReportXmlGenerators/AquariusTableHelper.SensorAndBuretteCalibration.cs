/*
 * Builds the customer report for D-sensor calibrations and for burette calibrations as a
 * FormattedResult. Each method loads a PdkDb file, takes its first resource as the test record,
 * and starts the result with GetInitializedFormattedResultForRecord. It then appends, in a fixed
 * order, device information, test equipment with the certificate data of the supplied tool
 * objects, and finally the measured results. Appends are positional, so the order of calls is the
 * order of the report. The sensor methods skip the results section when the record's calibration
 * data is incomplete. The burette method delegates its results to
 * AddBuretteResultSectionToFormattedResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public static partial class AquariusTableHelper
    {
        /// <summary>
        /// Builds the D-sensor calibration report from the PdkDb file at fullPath, together with
        /// the multimeter and resistor box data supplied by the caller. The cast throws if the
        /// file's first resource is not a LarsPolarizedDSensCalibrationRecord. An incomplete
        /// calibration sequence still yields a report, but without the Results section.
        /// </summary>
        public static FormattedResult GetCalibrateDSensFormattedResult(string fullPath, string titratorSerialNumber, MultiMeterData multiMeterData, ResistorBoxData resistorBoxData)
        {
            // Only the first resource of the loaded PdkDb is read; any further resources are
            // ignored.
            var larsCalibrateDSensRecord = (LarsPolarizedDSensCalibrationRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];

            // The result is initialised from the loaded record, so every later append builds on
            // that header.
            FormattedResult formattedResult = GetInitializedFormattedResultForRecord(larsCalibrateDSensRecord);

            //Device Information
            formattedResult.AppendTitle(new Title { Key = "Aquarius:DeviceInformation" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SerialNumber", Value = larsCalibrateDSensRecord.sensor.snr });
            // The test date joins the culture-dependent short date with a 24-hour time. For
            // example, a start at 14:05 gives the short date, a space, then "14:05".
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TestDate", Value = larsCalibrateDSensRecord.begin_date_time.ToShortDateString() + " " + larsCalibrateDSensRecord.begin_date_time.ToString("HH:mm") });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SoftwareVersion", Value = larsCalibrateDSensRecord.dsens_sw });

            //Test Equipment
            formattedResult.AppendTitle(new Title { Key = "Aquarius:TestEquipment" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TitratorSerialNumber", Value = titratorSerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TitratorSoftware", Value = larsCalibrateDSensRecord.titrator_sw });
            // A parameter with an empty key sits between groups of entries here and at each group
            // boundary further down.
            formattedResult.AppendParameter(new Parameter { Key = "" });
            // The multimeter's serial number, model, manufacturer and certificate all come from
            // this single record, not from the sensor record.
            var multimeterRecord = multiMeterData.DigitalMultiMeterData.GetMultiMeterRecord();
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DmmSnr", Value = multimeterRecord.SerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DmmModel", Value = multimeterRecord.Model });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DmmManufacturer", Value = multimeterRecord.Supplier });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CertificateNumber", Value = multimeterRecord.CertificateNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LastCalibrationDate", Value = multimeterRecord.LastCertificationDate.ToShortDateString() });
            formattedResult.AppendParameter(new Parameter { Key = "" });

            //DMM Range Test Result Table

            List<string> headerConstituentKeys = new List<string> { "" };
            // Both lists start with an empty entry, so the first column stays blank, as in the
            // resistor box table below. For example, two string properties give header ["", k1,
            // k2] and values ["", v1, v2].
            List<string> contentConstituentValues = new List<string> { "" };
            // Every property of the DC voltage accuracy data is enumerated in its own order, which
            // sets the column order of the table.
            foreach (IValidatableDataProperty validatableDataProperty in multiMeterData.DCVoltageAccuracyData.Properties)
            {
                // Properties of any other type are skipped. The key and the value are always added
                // together, so header and row keep the same length.
                CalibrationToolSingleStringProperty property = validatableDataProperty as CalibrationToolSingleStringProperty;
                if (property == null) continue;
                // The header takes each property's name key, while the row below takes its new
                // value.
                headerConstituentKeys.Add(property.PropertyNameKey);
                contentConstituentValues.Add(property.NewValue);
            }
            //set up header name for precision multimeter table row
            if (headerConstituentKeys.Count > 2) headerConstituentKeys[1] = "Aquarius:DcVoltageAccuracy";

            // With two properties the count is 3, which is greater than 2, so column 1 was
            // relabelled "Aquarius:DcVoltageAccuracy", giving ["", DcVoltageAccuracy, k2]. With a
            // single property the count is 2 and its own key stays.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText { Keys = headerConstituentKeys.ToArray() });
            // The row has exactly as many cells as the header above, one per accepted property
            // plus the blank first cell.
            formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = contentConstituentValues.ToArray() });
            formattedResult.AppendParameter(new Parameter { Key = "" });

            // Get data from PdkDb and prepare tables
            var resistorBoxRecord = resistorBoxData.ResistorBoxMainData.GetResistorBoxRecord();

            // The certificate number and last calibration date keys are the same ones used for the
            // multimeter; only the source record differs.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ResistorAdapterBoxSnr", Value = resistorBoxRecord.SerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CertificateNumber", Value = resistorBoxRecord.CertificateNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LastCalibrationDate", Value = resistorBoxRecord.LastCertificationDate.ToShortDateString() });
            formattedResult.AppendParameter(new Parameter { Key = "" });

            // A fixed four-column table whose blank first column lines up with the multimeter
            // table above.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText { Keys = new[] { "", "Aquarius:CertificedValueAt10kOhm", "Aquarius:ExpUncertaintyResistorMOhm", "Aquarius:TemperatureCoefficientPPMC" } });
            // The resistor box values are placed as strings straight from its record, without any
            // formatting.
            formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { "", resistorBoxRecord.CertifiedValue, resistorBoxRecord.UncertaintyResistor, resistorBoxRecord.TemperatureCoefficient } });

            //Check if Data is available
            if (larsCalibrateDSensRecord.sequence_calibration_parameters == null ||
                larsCalibrateDSensRecord.sequence_calibration_parameters.Length < 3 ||
                larsCalibrateDSensRecord.sequence_calibration_parameters[0].measured_values.Length < 10 ||
                larsCalibrateDSensRecord.sequence_calibration_parameters[1].measured_values.Length < 10 ||
                larsCalibrateDSensRecord.sequence_calibration_parameters[2].measured_values.Length < 10)
                return formattedResult;

            // The preceding guard returns the report without this section when the record has
            // fewer than three calibration sequences, or when any of the first three holds fewer
            // than ten measured values. This makes the fixed indexes read by the loop valid.
            formattedResult.AppendTitle(new Title { Key = "Aquarius:Results" });

            // The first header row labels three column pairs 2000, 0 and -2000. Each label takes
            // the first column of its pair and leaves the second empty, above the DMM and sensor
            // keys of the next row.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigTextWide { Keys = new[] { "2000", "", "0", "", "-2000", "" } });
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigTextWide { Keys = new[] { "Aquarius:ValueMeasuredByDmmMV", "Aquarius:ValueMeasuredBySensorUA", "Aquarius:ValueMeasuredByDmmMV", "Aquarius:ValueMeasuredBySensorUA", "Aquarius:ValueMeasuredByDmmMV", "Aquarius:ValueMeasuredBySensorUA" } });

            // Exactly ten rows are written. Measured values beyond the tenth are not shown.
            for (var j = 0; j < 10; j++)
            {
                // The sequences are chosen by casting BaseVoltageValues members to int. The guard
                // above only checks indexes 0 to 2, so these members must map into that range.
                var firstData = larsCalibrateDSensRecord.sequence_calibration_parameters[(int)BaseClasses.Calibration.BaseVoltageValues.NegativeBaseVoltage];
                var secondData = larsCalibrateDSensRecord.sequence_calibration_parameters[(int)BaseClasses.Calibration.BaseVoltageValues.ZeroBaseVoltage];
                var thirdData = larsCalibrateDSensRecord.sequence_calibration_parameters[(int)BaseClasses.Calibration.BaseVoltageValues.PositiveBaseVoltage];

                // Columns run positive, zero, then negative, matching the 2000, 0 and -2000
                // labels. Each cell is the DMM value or the sensor current value of sample j,
                // converted with the default ToString.
                formattedResult.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[]
                                        {   thirdData.measured_values[j].dmm_value.ToString(),     thirdData.measured_values[j].sensor_i_value.ToString(),
                                            secondData.measured_values[j].dmm_value.ToString(),    secondData.measured_values[j].sensor_i_value.ToString(),
                                            firstData.measured_values[j].dmm_value.ToString(),     firstData.measured_values[j].sensor_i_value.ToString()}
                });
            }

            // The returned result carries every section appended above, in order.
            return formattedResult;
        }

        /// <summary>
        /// Builds the direct-connect D-sensor calibration report. Its steps and layout match
        /// GetCalibrateDSensFormattedResult step for step, so any change to the report layout has
        /// to be made in both methods.
        /// </summary>
        public static FormattedResult GetDirectConnectCalibrateDSensFormattedResult(string fullPath, string titratorSerialNumber, MultiMeterData multiMeterData, ResistorBoxData resistorBoxData)
        {
            // As in the other sensor method, the cast throws unless the first resource is a
            // LarsPolarizedDSensCalibrationRecord.
            var larsCalibrateDSensRecord = (LarsPolarizedDSensCalibrationRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];

            FormattedResult formattedResult = GetInitializedFormattedResultForRecord(larsCalibrateDSensRecord);

            //Device Information
            formattedResult.AppendTitle(new Title { Key = "Aquarius:DeviceInformation" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SerialNumber", Value = larsCalibrateDSensRecord.sensor.snr });
            // The date is built the same way: culture short date, a space, then HH:mm.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TestDate", Value = larsCalibrateDSensRecord.begin_date_time.ToShortDateString() + " " + larsCalibrateDSensRecord.begin_date_time.ToString("HH:mm") });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SoftwareVersion", Value = larsCalibrateDSensRecord.dsens_sw });

            //Test Equipment
            formattedResult.AppendTitle(new Title { Key = "Aquarius:TestEquipment" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TitratorSerialNumber", Value = titratorSerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TitratorSoftware", Value = larsCalibrateDSensRecord.titrator_sw });
            formattedResult.AppendParameter(new Parameter { Key = "" });
            var multimeterRecord = multiMeterData.DigitalMultiMeterData.GetMultiMeterRecord();
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DmmSnr", Value = multimeterRecord.SerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DmmModel", Value = multimeterRecord.Model });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DmmManufacturer", Value = multimeterRecord.Supplier });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CertificateNumber", Value = multimeterRecord.CertificateNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LastCalibrationDate", Value = multimeterRecord.LastCertificationDate.ToShortDateString() });
            formattedResult.AppendParameter(new Parameter { Key = "" });

            //DMM Range Test Result Table

            List<string> headerConstituentKeys = new List<string> { "" };
            // The empty first entries keep column 0 blank, and the key and value lists grow
            // together, one pair per string property.
            List<string> contentConstituentValues = new List<string> { "" };
            foreach (IValidatableDataProperty validatableDataProperty in multiMeterData.DCVoltageAccuracyData.Properties)
            {
                CalibrationToolSingleStringProperty property = validatableDataProperty as CalibrationToolSingleStringProperty;
                if (property == null) continue;
                headerConstituentKeys.Add(property.PropertyNameKey);
                contentConstituentValues.Add(property.NewValue);
            }
            //set up header name for precision multimeter table row
            if (headerConstituentKeys.Count > 2) headerConstituentKeys[1] = "Aquarius:DcVoltageAccuracy";

            // The header was relabelled at column 1 only when at least two properties were
            // accepted.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText { Keys = headerConstituentKeys.ToArray() });
            formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = contentConstituentValues.ToArray() });
            formattedResult.AppendParameter(new Parameter { Key = "" });

            // Get data from PdkDb and prepare tables
            var resistorBoxRecord = resistorBoxData.ResistorBoxMainData.GetResistorBoxRecord();

            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ResistorAdapterBoxSnr", Value = resistorBoxRecord.SerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CertificateNumber", Value = resistorBoxRecord.CertificateNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LastCalibrationDate", Value = resistorBoxRecord.LastCertificationDate.ToShortDateString() });
            formattedResult.AppendParameter(new Parameter { Key = "" });

            // Same fixed resistor box table as in the other sensor method.
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText { Keys = new[] { "", "Aquarius:CertificedValueAt10kOhm", "Aquarius:ExpUncertaintyResistorMOhm", "Aquarius:TemperatureCoefficientPPMC" } });

            formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { "", resistorBoxRecord.CertifiedValue, resistorBoxRecord.UncertaintyResistor, resistorBoxRecord.TemperatureCoefficient } });

            //Check if Data is available
            if (larsCalibrateDSensRecord.sequence_calibration_parameters == null ||
                larsCalibrateDSensRecord.sequence_calibration_parameters.Length < 3 ||
                larsCalibrateDSensRecord.sequence_calibration_parameters[0].measured_values.Length < 10 ||
                larsCalibrateDSensRecord.sequence_calibration_parameters[1].measured_values.Length < 10 ||
                larsCalibrateDSensRecord.sequence_calibration_parameters[2].measured_values.Length < 10)
                return formattedResult;

            // Reached only after the same guard has confirmed three sequences with at least ten
            // values each.
            formattedResult.AppendTitle(new Title { Key = "Aquarius:Results" });

            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigTextWide { Keys = new[] { "2000", "", "0", "", "-2000", "" } });
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigTextWide { Keys = new[] { "Aquarius:ValueMeasuredByDmmMV", "Aquarius:ValueMeasuredBySensorUA", "Aquarius:ValueMeasuredByDmmMV", "Aquarius:ValueMeasuredBySensorUA", "Aquarius:ValueMeasuredByDmmMV", "Aquarius:ValueMeasuredBySensorUA" } });

            // Ten rows, with the positive, zero and negative sequences in that column order,
            // matching the two header rows above.
            for (var j = 0; j < 10; j++)
            {
                var firstData = larsCalibrateDSensRecord.sequence_calibration_parameters[(int)BaseClasses.Calibration.BaseVoltageValues.NegativeBaseVoltage];
                var secondData = larsCalibrateDSensRecord.sequence_calibration_parameters[(int)BaseClasses.Calibration.BaseVoltageValues.ZeroBaseVoltage];
                var thirdData = larsCalibrateDSensRecord.sequence_calibration_parameters[(int)BaseClasses.Calibration.BaseVoltageValues.PositiveBaseVoltage];

                formattedResult.AppendTableRow(new TableRowFixedEqualWidth
                {
                    Values = new[]
                                        {   thirdData.measured_values[j].dmm_value.ToString(),     thirdData.measured_values[j].sensor_i_value.ToString(),
                                            secondData.measured_values[j].dmm_value.ToString(),    secondData.measured_values[j].sensor_i_value.ToString(),
                                            firstData.measured_values[j].dmm_value.ToString(),     firstData.measured_values[j].sensor_i_value.ToString()}
                });
            }

            // The returned result carries every section appended above, in order.
            return formattedResult;
        }

        /// <summary>
        /// Builds the burette calibration report from the PdkDb file at fullPath. testType decides
        /// whether the reference burette block is included and is also passed on to the results
        /// helper. The cast throws unless the first resource is a LarsBuretteCalibrationRecord.
        /// </summary>
        public static FormattedResult GetCalibrateBuretteFormattedResult(AquariusTest testType, string fullPath, string titratorSerialNumber, BalanceData balanceData, BuretteData buretteData)
        {
            var larsBuretteCalibrationRecord = (LarsBuretteCalibrationRecord)PdkDbUtility.LoadPdkDb(fullPath).resources[0];

            // The result is initialised from the burette record, so every later append builds on
            // that header.
            FormattedResult formattedResult = GetInitializedFormattedResultForRecord(larsBuretteCalibrationRecord);

            //Device Information
            formattedResult.AppendTitle(new Title { Key = "Aquarius:DeviceInformation" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:SerialNumber", Value = larsBuretteCalibrationRecord.burette.snr });
            // The burette's volume and its unit are merged into one display string by
            // GetMergedValueAndUnitString.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:Volume", Value = GetMergedValueAndUnitString(larsBuretteCalibrationRecord.burette.volume, larsBuretteCalibrationRecord.burette.volume_unit) });
            // The test date uses the same culture short date plus 24-hour time format as the
            // sensor reports.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TestDate", Value = larsBuretteCalibrationRecord.begin_date_time.ToShortDateString() + " " + larsBuretteCalibrationRecord.begin_date_time.ToString("HH:mm") });

            //Test Equipment
            formattedResult.AppendTitle(new Title { Key = "Aquarius:TestEquipment" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TitratorSerialNumber", Value = titratorSerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:TitratorSoftware", Value = larsBuretteCalibrationRecord.titrator_sw });
            formattedResult.AppendParameter(new Parameter { Key = "" });
            // The D-drive serial number comes from the record's ddrive, while its software comes
            // from the separate ddrive_sw field.
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DDriveSnr", Value = larsBuretteCalibrationRecord.ddrive.snr });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:DDriveSw", Value = larsBuretteCalibrationRecord.ddrive_sw });
            // The balance serial number is read from balanceData itself, while the model,
            // certificate and date come from this record.
            var balanceRecord = balanceData.GetBalanceRecord();
            formattedResult.AppendParameter(new Parameter { Key = "" });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:BalanceSnr", Value = balanceData.SerialNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:BalanceModel", Value = balanceRecord.BalanceModel });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CertificateNumber", Value = balanceRecord.CertificateNumber });
            formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LastCalibrationDate", Value = balanceRecord.LastCertificationDate.ToShortDateString() });

            // Only the three reference burette test types add this block. For every other type,
            // buretteData is not read at all.
            if(testType == AquariusTest.CalibrateReferenceBurette10Percent || testType == AquariusTest.CalibrateReferenceBurette50Percent ||
                testType == AquariusTest.CalibrateReferenceBurette100Percent)
            {
                var referenceBuretteRecord = buretteData.ReferenceBuretteData.GetReferenceBuretteRecord();
                // The certificate records feed the volume table below, one row per record in
                // enumerated order. An empty collection leaves only the header.
                var buretteCertificateRecords = buretteData.BuretteCertificateDataList.GetBuretteCertificateRecords();

                formattedResult.AppendParameter(new Parameter { Key = "" });
                // An entry with an empty value, followed by the reference burette's certificate
                // number and last calibration date.
                formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:ReferenceBurette", Value = "" });
                formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:CertificateNumber", Value = referenceBuretteRecord.CertificateNumber });
                formattedResult.AppendParameter(new TranslatableParameterKeyOnly { Key = "Aquarius:LastCalibrationDate", Value = referenceBuretteRecord.LastCertificationDate.ToShortDateString() });

                //Reference Burette Volume table (buretteCertificateRecords)
                formattedResult.AppendParameter(new Parameter { Key = "" });
                // Four columns: partial volume, nominal value, calibrated volume and uncertainty.
                formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidthBigText { Keys = new[] { "Aquarius:PartialVolumePercent", "Aquarius:NominalValueML", "Aquarius:CalibratedVolumeML", "Aquarius:UncertaintyUL" } });
                foreach (var entry in buretteCertificateRecords)
                {
                    // MeasuredValue fills the calibrated volume column. The cells are the record's
                    // strings, placed as they are.
                    formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { entry.PartialVolume, entry.NominalValue, entry.MeasuredValue, entry.Uncertainty } });
                }
            }

            // The results section is built by the helper from the test points of the first main
            // result only, with testType passed along.
            AddBuretteResultSectionToFormattedResult(formattedResult, testType, larsBuretteCalibrationRecord.sequence_main_result[0].test_point);

            // The returned result carries device information, test equipment, any reference
            // burette block, and then the results appended by the helper.
            return formattedResult;
        }
    }
}
