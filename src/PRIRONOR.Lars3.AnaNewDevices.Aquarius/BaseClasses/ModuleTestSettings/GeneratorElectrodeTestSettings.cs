/*
 * Builds the generator electrode input record for the module test base, with electrode_snr set to
 * the serial number given to the constructor; the test type goes unchanged to the base
 * constructor.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
    /// <summary>
    /// Settings that build a generator electrode input record keyed only by serial number.
    /// </summary>
    public class GeneratorElectrodeTestSettings : ModuleTestBaseSettings
    {
        private readonly string _serialNumber;

        public GeneratorElectrodeTestSettings(string serialNumber, AquariusTest testType) : base(testType)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Each call builds a new record, and the serial number is copied as given, including null
        /// or empty, with no check.
        /// </summary>
        protected override GenericRecord GetInputRecord()
        {
            return new LarsCoulGeneratorElectrodeInputRecord()
            {
                electrode_snr = _serialNumber
            };
        }

    }
}
