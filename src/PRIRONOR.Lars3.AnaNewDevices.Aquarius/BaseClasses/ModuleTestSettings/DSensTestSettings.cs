/*
 * Builds the D-Sens functional test input record from the sensor serial number and the resistor
 * adapter box and multimeter serials in the shared service-tool file.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
  public class DSensTestSettings : ModuleTestBaseSettings
  {
    private readonly string _serialNumber;

    /// <param name="serialNumber"></param>
    /// <param name="testType"></param>
    public DSensTestSettings(string serialNumber,
                             AquariusTest testType) : base(testType)
    {
      _serialNumber = serialNumber;
    }

    protected override GenericRecord GetInputRecord()
    {
      // When the service-tool file is absent, the resistor box serial is an empty string and the
      // multimeter serial keeps whatever its record type sets by default.
      var inputRecord = GetServiceToolDataInputRecord();
      var result      = new LarsDSensInputRecord()
      {
        sensor_snr             = _serialNumber,
        resistor_adapter_box_snr = inputRecord.ResistorAdapterBox,
        dvm_snr                  = inputRecord.DigitalMultimeter
      };

      return result;
    }
  }
}
