/*
 * Base for every Aquarius module test settings class shown here. Subclasses supply GetInputRecord,
 * which CreateConfigFilesAndGetFileNames wraps as the only resource of a pdkdb and saves as
 * import.xml in the certificate temp folder, returning its path. GetTestSettings returns the same
 * kind of record without writing anything. GetServiceToolDataInputRecord is the shared loader for
 * the service-tool serials file.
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
  public abstract class ModuleTestBaseSettings : IModuleTestSettings
  {
    /// <summary>
    /// Called once per CreateConfigFilesAndGetFileNames call and once per GetTestSettings call, so
    /// the implementation may read files each time.
    /// </summary>
    protected abstract GenericRecord GetInputRecord();
    private string _fullPath => Path.Combine(CommonBaseConstants.CertificateExportStoragePath,
                                             AquariusConstants.FunctionalTestsServiceToolsFileName);

    /// <summary>
    /// Set once by the constructor; subclasses switch on it to choose their parameters.
    /// </summary>
    protected AquariusTest TestType { get; }

    /// <param name="testType"></param>
    public ModuleTestBaseSettings(AquariusTest testType)
    {
      TestType = testType;
    }

    /// <summary>
    /// Virtual so subclasses can add files; DDriveTestSettings puts its limits file in front of
    /// this list.
    /// </summary>
    public virtual List<string> CreateConfigFilesAndGetFileNames()
    {
      List<string> result = new List<string>();

      var output = new pdkdb();

      var localList = new List<IGenericRecord>
      {
        GetInputRecord()
      };

      output.resources = localList.ToArray<object>();

      // The name is fixed, so each call overwrites the previous import file.
      var pathNameFileName = Path.Combine(CommonBaseConstants.CertificateTempPath, "import.xml");
      if (!Directory.Exists(CommonBaseConstants.CertificateTempPath))
      {
        Directory.CreateDirectory(CommonBaseConstants.CertificateTempPath);
      }

      PdkDbUtility.SavePdkDb(output, pathNameFileName);

      result.Add(pathNameFileName);

      return result;
    }

    /// <summary>
    /// Four tool serials default to empty strings for use when the file is absent. When the file
    /// exists, the defaults are replaced by its first resource, and the cast throws if that
    /// resource is another type.
    /// </summary>
    protected FunctionalTestToolDataInputRecord GetServiceToolDataInputRecord()
    {
      var result = new FunctionalTestToolDataInputRecord
      {
        PistonForceTool = string.Empty,
        MicrometerAdapter = string.Empty,
        HomePositionAdjustmentTool = string.Empty,
        ResistorAdapterBox = string.Empty
      };

      if (File.Exists(_fullPath))
      {
        var input = PdkDbUtility.LoadPdkDb(_fullPath);
        result = (FunctionalTestToolDataInputRecord)input.resources[0];
      }
      return result;
    }

    /// <summary>
    /// Builds a fresh record on each call and writes no file.
    /// </summary>
    public GenericRecord GetTestSettings()
    {
      return GetInputRecord();
    }
  }
}
