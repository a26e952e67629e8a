/*
 * Wraps the burette serial number passed in into a burette input record, with no file read, for
 * the base class to write as import.xml.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
  public class BuretteTestSettings : ModuleTestBaseSettings
  {
    private readonly string _serialNumber;

    /// <param name="serialNumber"></param>
    /// <param name="testType"></param>
    public BuretteTestSettings(string serialNumber,
                               AquariusTest testType) : base(testType)
    {
      _serialNumber = serialNumber;
    }

    /// <summary>
    /// A new record is built on each call, so GetTestSettings and CreateConfigFilesAndGetFileNames
    /// each get their own instance.
    /// </summary>
    protected override GenericRecord GetInputRecord()
    {
      var result = new LarsBuretteInputRecord()
      {
        burette_snr = _serialNumber
      };

      return result;
    }
  }
}
