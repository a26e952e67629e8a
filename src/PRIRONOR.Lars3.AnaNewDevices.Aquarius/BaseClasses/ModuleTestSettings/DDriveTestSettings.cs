/*
 * Produces the files for a D-Drive functional test. GetInputRecord combines the drive serial with
 * tool serial numbers from the shared service-tool file. For the two piston force tests,
 * CreateConfigFilesAndGetFileNames first writes a limits file and then adds the base class's
 * import.xml. Both files go to the certificate temp folder.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
  public class DDriveTestSettings : ModuleTestBaseSettings
  {
    private readonly string _serialNumber;

    /// <param name="serialNumber"></param>
    /// <param name="testType"></param>
    public DDriveTestSettings(string serialNumber,
                              AquariusTest testType) : base(testType)
    {
      _serialNumber = serialNumber;
    }


    /// <summary>
    /// Tool serials come from the shared service-tool file, so empty strings are used for any tools
    /// whose defaults the base class sets when that file is absent.
    /// </summary>
    protected override GenericRecord GetInputRecord()
    {
      var inputRecord = GetServiceToolDataInputRecord();
      var result = new LarsDDriveInputRecord()
      {
        drive_snr = _serialNumber,
        micrometer_adapter_snr = inputRecord.MicrometerAdapter,
        piston_force_tool_snr = inputRecord.PistonForceTool,
        homeposition_adjustment_tool_snr = inputRecord.HomePositionAdjustmentTool,
        micrometer_snr = inputRecord.Micrometer
      };

      return result;
    }

    /// <summary>
    /// For piston force tests the limits file comes first in the returned list, ahead of
    /// import.xml. Every other test type returns only the base file.
    /// </summary>
    public override List<string> CreateConfigFilesAndGetFileNames()
    {
      var result = new List<string>();

      if (TestType == AquariusTest.PistonForce ||
          TestType == AquariusTest.PistonForceV2Adjustment)
      {
        var limitSettingsFileName = CreatePistonForceTestLimitsSettings(TestType);
        // An empty name means no limits file was written, so it is not listed.
        if (limitSettingsFileName != string.Empty)
        {
          result.Add(limitSettingsFileName);
        }
      }

      result.AddRange(base.CreateConfigFilesAndGetFileNames());

      return result;
    }

    /// <summary>
    /// Writes a one-resource pdkdb holding a new limits record of the type the test needs, and
    /// returns its path. Any other test type writes nothing and returns an empty string.
    /// </summary>
    private string CreatePistonForceTestLimitsSettings(AquariusTest testType)
    {
      IGenericRecord pistonForceTestLimits;

      switch (testType)
      {
        case AquariusTest.PistonForce:
        {
          pistonForceTestLimits = new LarsDDrivePistonForceTestLimitsRecord();
          break;
        }
        case AquariusTest.PistonForceV2Adjustment:
        {
          pistonForceTestLimits = new LarsDDrivePistonForceAdjustmentLimitsRecord();
          break;
        }
        default:
        {
          return string.Empty;
        }
      }

      var output = new pdkdb();

      var localList = new List<IGenericRecord>
      {
        pistonForceTestLimits
      };

      output.resources = localList.ToArray<object>();

      // The file name is fixed, so each call overwrites the previous limits file.
      var pathNameFileName = Path.Combine(CommonBaseConstants.CertificateTempPath, "import_limits.xml");

      // The temp folder is created first so the save has somewhere to write.
      if (!Directory.Exists(CommonBaseConstants.CertificateTempPath))
      {
        Directory.CreateDirectory(CommonBaseConstants.CertificateTempPath);
      }

      PdkDbUtility.SavePdkDb(output, pathNameFileName);

      return pathNameFileName;
    }
  }
}
