/*
 * Builds the import record for a D-Drive piston calibration. The drive serial comes from the
 * constructor, and the micrometer and adapter details come from a calibration input file. The test
 * type sets the stroke length. The base class writes the result as import.xml.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using System.IO;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
  public class DDriveCalibrationSettings : ModuleTestBaseSettings
  {
    private readonly string _serialNumber;
    private string _path => CommonBaseConstants.CertificateExportStoragePath;
    /// <summary>
    /// Calibration input file under the certificate export storage path, worked out again on each
    /// access.
    /// </summary>
    private string _fullPath => Path.Combine(_path, AquariusConstants.DDriveCalibrationInputFileName);

    /// <param name="serialNumber"></param>
    /// <param name="testType"></param>
    public DDriveCalibrationSettings(string serialNumber,
                                     AquariusTest testType) : base(testType)
    {
      _serialNumber = serialNumber;
    }

    protected override GenericRecord GetInputRecord()
    {
      var inputRecord = GetDDriveCalibrationInputRecord();

      // Only the drive serial comes from the constructor. Micrometer serial, model and adapter
      // serial are read from the input file, or come from the empty default sub-records when the
      // file is absent.
      var result = new LarsDDrivePistonCalibrationRecord()
      {
        ddrive = new LarsDDrive() { snr = _serialNumber },
        micrometer = new LarsMicrometer()
        {
          snr = inputRecord.MicrometerDataRecord.MicrometerRecord.SerialNumber,
          info = inputRecord.MicrometerDataRecord.MicrometerRecord.Model
        },
        micrometer_adapter_snr = inputRecord.MicrometerAdaptorDataRecord.MicrometerAdapterRecord.SerialNumber
      };

      decimal stroke = 0m;

      // 65 mm and 40 mm tests set the stroke length; any other test type leaves it at 0.
      switch (TestType)
      {
        case AquariusTest.CalibrateDDrive65mm:
        {
          stroke = 65.0m;
          break;
        }
        case AquariusTest.CalibrateDDrive40mm:
        {
          stroke = 40.0m;
          break;
        }
      }

      // One parameter set with a fixed 50 replicates at a 10 % relative stroke of the chosen
      // length, for example 10 % of 65 mm.
      result.sequence_main_result = new LarsDDrivePistonCalibrationParameters[]
      {
        new LarsDDrivePistonCalibrationParameters
        {
          number_of_replicates =50,
          relative_stroke= new decfloat(10m),
          relative_stroke_unit = ECommonUnit.percent,
          stroke_length = new decfloat(stroke),
          stroke_length_unit = ECommonUnit.mm
        }
      };

      return result;
    }
    /// <summary>
    /// Returns defaults with empty micrometer sub-records when the file is absent; otherwise it
    /// returns the first resource of the file, and the cast throws if that resource is another
    /// type.
    /// </summary>
    private DDriveCalibrationInputRecord GetDDriveCalibrationInputRecord()
    {
      DDriveCalibrationInputRecord result = new DDriveCalibrationInputRecord
      {
        MicrometerDataRecord = new MicrometerDataRecord(),
        MicrometerAdaptorDataRecord = new MicrometerAdaptorDataRecord()
      };

      if (File.Exists(_fullPath))
      {
        var input = PdkDbUtility.LoadPdkDb(_fullPath);
        result = (DDriveCalibrationInputRecord)input.resources[0];
      }

      return result;
    }
  }
}
