/*
 * Builds the pump input record for the module test base, with pump_snr set to the serial number
 * given to the constructor; the test type goes unchanged to the base constructor.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
    /// <summary>
    /// Settings that build a pump input record keyed only by serial number.
    /// </summary>
    public class DPumpTestSettings : ModuleTestBaseSettings
    {
        private readonly string _serialNumber;

        public DPumpTestSettings(string serialNumber, AquariusTest testType) : base(testType)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Each call builds a new record, so no caller shares an instance, and the serial number is
        /// copied as given, including null or empty.
        /// </summary>
        protected override GenericRecord GetInputRecord()
        {
            return new LarsPumpInputRecord()
            {
                pump_snr = _serialNumber
            };
        }

    }
}
