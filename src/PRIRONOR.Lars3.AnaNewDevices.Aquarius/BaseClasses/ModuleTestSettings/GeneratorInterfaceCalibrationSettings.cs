/*
 * Builds the generator calibration input record from three sources: the coul board serial number
 * given at construction, a multimeter serial number read from an input file in the export storage
 * folder, and fixed temperature limits and current-mode steps. GetInputRecord calls
 * GetGeneratorInterfaceCalibrationInputRecord before assembling anything, so the file is read
 * again each time a record is built. Nothing is written to disk here.
 */
using System.IO;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
    /// <summary>
    /// Settings for generator interface calibration; the multimeter serial number is read from a
    /// previously exported input file.
    /// </summary>
    public class GeneratorInterfaceCalibrationSettings : ModuleTestBaseSettings
    {
        /// <summary>
        /// Copied into coul_board.snr on every GetInputRecord call and never changed after
        /// construction.
        /// </summary>
        private readonly string _serialNumber;
        /// <summary>
        /// Both paths are expression-bodied properties, so the folder constant and the combined
        /// file path are evaluated on every access, not fixed at construction.
        /// </summary>
        private string _path => CommonBaseConstants.CertificateExportStoragePath;
        /// <summary>
        /// If the configured file name were a rooted path, Path.Combine would return that name
        /// alone and drop the export folder.
        /// </summary>
        private string _fullPath => Path.Combine(_path, AquariusConstants.GeneratorInterfaceCalibrationInputFileName);

        public GeneratorInterfaceCalibrationSettings(string serialNumber, AquariusTest testType) : base(testType)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Unlike adjustment, the sequence starts with the 0 mA mode before OFF, making six modes
        /// of about 7 s each.
        /// </summary>
        protected override GenericRecord GetInputRecord()
        {
            // The export file is read before the record is assembled so that its multimeter serial
            // number can go into dvm.snr; without the file, that value comes from the empty
            // default record.
            var generatorInterfaceCalibrationInputRecord = GetGeneratorInterfaceCalibrationInputRecord();

            // The 20.0 to 40.0 °C window is the same one written to the adjustment limits file.
            // The casts from double literals to decimal are exact for these values.
            var generatorCalibrationInputRecord = new LarsCoulGeneratorCalibrationRecord()
            {
                coul_board = new LarsCoulBoard()
                {
                    snr = _serialNumber
                },
                dvm = new LarsDvm()
                {
                    snr = generatorInterfaceCalibrationInputRecord.MultiMeterDataRecord.MultiMeterRecord.SerialNumber
                },
                temperature_limit = new LarsCoulGeneratorTemperatureLimitsRecord()
                {
                    lower_temperature_limit = (decimal)20.0,
                    lower_temperature_limit_unit = ECommonUnit.COMMON_UNIT_DEGC,
                    upper_temperature_limit = (decimal)40.0,
                    upper_temperature_limit_unit = ECommonUnit.COMMON_UNIT_DEGC
                },
                sequence_main_result = new LarsCoulGeneratorCalibrationParameters[]
                {
                    new LarsCoulGeneratorCalibrationParameters()
                    {
                        // Six steps, each a 2000 ms delay plus 10 readings 500 ms apart, come to
                        // about 6 × 7 = 42 s. The array lists the modes from 0 mA up to 400 mA.
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_0mA, //0
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                    new LarsCoulGeneratorCalibrationParameters()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_50mA, //8
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                     new LarsCoulGeneratorCalibrationParameters()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_100mA,//1
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                     new LarsCoulGeneratorCalibrationParameters()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_200mA,//2
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                     new LarsCoulGeneratorCalibrationParameters()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_300mA,//3
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    },
                    new LarsCoulGeneratorCalibrationParameters()
                    {
                        generator_current_mode = ELarsCoulGeneratorCurrent.eLarsCoulGeneratorCurrent_400mA, //4
                        number_of_replicates = 10,
                        delay_time = 2000, // [ms] 
                        break_time = 0, // [ms]
                        interval = 500// [ms]
                    }
                }
            };

            return generatorCalibrationInputRecord;
        }

        /// <summary>
        /// Falls back to a record with an empty MultiMeterDataRecord when the export file does not
        /// exist.
        /// </summary>
        private GeneratorInterfaceCalibrationInputRecord GetGeneratorInterfaceCalibrationInputRecord()
        {
            // Built first so that when no file exists, the method returns a non-null record whose
            // MultiMeterDataRecord is also non-null.
            var record = new GeneratorInterfaceCalibrationInputRecord()
                {
                    MultiMeterDataRecord = new MultiMeterDataRecord()
                };

            // File.Exists also returns false for an invalid path or a path without read
            // permission, so those cases fall back to the default record too.
            if (File.Exists(_fullPath))
            {
	            // The file is loaded on each call without caching, and an empty resources array
	            // makes the index throw.
	            var pdkDb = PdkDbUtility.LoadPdkDb(_fullPath);
                // Only the first resource is used, and it must be a
                // GeneratorInterfaceCalibrationInputRecord or the cast throws.
                record = (GeneratorInterfaceCalibrationInputRecord)pdkDb.resources[0];
            }

            return record;
        }

    }
}
