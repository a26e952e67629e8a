/*
 * Builds the inputs and a limits configuration file for an adjustment run on the unit whose serial
 * number is given. GetInputRecord takes three things: that serial number, the multimeter serial
 * from the base class's service tool record, and a fixed list of current steps.
 * CreateConfigFilesAndGetFileNames first writes the adjustment limits file, then appends whatever
 * config files the base class produces. The only per-instance state is the serial number set in
 * the constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
    public class GeneratorInterfaceAdjustmentSettings : ModuleTestBaseSettings
    {
        /// <summary>
        /// Goes into the input record's coul_board_snr field; it is assigned once and never
        /// changed.
        /// </summary>
        private readonly string _serialNumber;

        public GeneratorInterfaceAdjustmentSettings(string serialNumber, AquariusTest testType) : base(testType)
        {
            _serialNumber = serialNumber;
        }

        protected override GenericRecord GetInputRecord()
        {
            // Only this record's DigitalMultimeter value is used below, as dvm_snr.
            var serviceToolDataInputRecord = GetServiceToolDataInputRecord();

            // There are five parameter sets, one per current step from 50 mA up to 400 mA, in
            // array order. Every step uses the same timing: 10 replicates, a 2000 ms delay, no
            // break and a 500 ms interval. Timing is set per entry, so changing one step leaves
            // the others untouched.
            var generatorAdjustmentInputRecord = new LarsCoulGeneratorAdjustmentInputRecord()
            {
                coul_board_snr = _serialNumber,
                dvm_snr = serviceToolDataInputRecord.DigitalMultimeter,
                adjustment_parameters = new LarsCoulGeneratorAdjustmentInputParameter[]
                {
                    new LarsCoulGeneratorAdjustmentInputParameter()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_50mA, //8
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                     new LarsCoulGeneratorAdjustmentInputParameter()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_100mA,//1
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                     new LarsCoulGeneratorAdjustmentInputParameter()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_200mA,//2
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                     new LarsCoulGeneratorAdjustmentInputParameter()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_300mA,//3
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                    new LarsCoulGeneratorAdjustmentInputParameter()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_400mA, //4
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    }
                }
            };
            return generatorAdjustmentInputRecord;
        }

        public override List<string> CreateConfigFilesAndGetFileNames()
        {
            // The limits file is written before any base config files are created.
            var adjustmentLimits = CreateAdjustmentLimits();

            // Example: if the base returns two file names, the result holds three, with the full
            // path of import_limits.xml at index 0.
            return new List<string> { adjustmentLimits }.Concat(base.CreateConfigFilesAndGetFileNames()).ToList();
        }

        private string CreateAdjustmentLimits()
        {
            var adjustmentLimits = new LarsCoulGeneratorAdjustmentLimitsRecord()
            {
                dummy_key = "",
                lower_temperature_limit = (decimal)20.0,
                lower_temperature_limit_unit = ECommonUnit.COMMON_UNIT_DEGC,
                upper_temperature_limit = (decimal)40.0,
                upper_temperature_limit_unit = ECommonUnit.COMMON_UNIT_DEGC,
                max_rel_std_dev = (decimal)0.0001, //0.01 [%]
                max_rel_std_dev_unit = ECommonUnit.COMMON_UNIT_PERCENT,
                max_adjustment_tolerance = (decimal)0.1, //10 [%]
                max_adjustment_tolerance_unit = ECommonUnit.COMMON_UNIT_PERCENT
            };

            // The limits record is the database object's single resource, converted to an object
            // array to fill resources.
            var pdkDb = new pdkdb
            {
                resources = new List<IGenericRecord>() { adjustmentLimits }.ToArray<object>() 
            };

            // The file name is fixed, so every call writes to the same path in the certificate
            // temp folder and returns that path.
            var fullPath = Path.Combine(CommonBaseConstants.CertificateTempPath, "import_limits.xml");

            // The folder is created on first use so the save below has a directory to write into.
            if (!Directory.Exists(CommonBaseConstants.CertificateTempPath))
            {
                Directory.CreateDirectory(CommonBaseConstants.CertificateTempPath);
            }

            PdkDbUtility.SavePdkDb(pdkDb, fullPath);

            return fullPath;
        }

    }
}
