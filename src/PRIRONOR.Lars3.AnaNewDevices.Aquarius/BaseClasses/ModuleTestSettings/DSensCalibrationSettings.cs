/*
 * Builds the import record for a polarized D-Sens sensor calibration. The sensor serial comes from
 * the constructor, and the resistor box and multimeter details come from a calibration input file.
 * A fixed three-step calibration sequence is added. The base class writes the result as
 * import.xml.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using System.IO;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
  public class DSensCalibrationSettings : ModuleTestBaseSettings
  {
    private readonly string _serialNumber;
    private string _path => CommonBaseConstants.CertificateExportStoragePath;
    /// <summary>
    /// Calibration input file under the certificate export storage path, worked out again on each
    /// access.
    /// </summary>
    private string _fullPath => Path.Combine(_path, AquariusConstants.DSensCalibrationInputFileName);

    /// <param name="serialNumber"></param>
    /// <param name="testType"></param>
    public DSensCalibrationSettings(string serialNumber,
                              AquariusTest testType) : base(testType)
    {
      _serialNumber = serialNumber;
    }

    protected override GenericRecord GetInputRecord()
    {
      var inputRecord = GetDSensCalibrationInputRecord();
      // The multimeter serial and model go into the dvm entry, and its supplier is stored in the
      // dvm info field. When the input file is absent, all of these come from the empty default
      // sub-records.
      var result = new LarsPolarizedDSensCalibrationRecord()
      {
        resistor_adapter_box_snr = inputRecord.ResistorBoxDataRecord.ResistorBoxRecord.SerialNumber,
        sensor = new LarsSensor()
        {
          snr = _serialNumber
        },
        dvm = new LarsDvm()
        {
          snr = inputRecord.MultiMeterDataRecord.MultiMeterRecord.SerialNumber,
          model = inputRecord.MultiMeterDataRecord.MultiMeterRecord.Model,
          info = inputRecord.MultiMeterDataRecord.MultiMeterRecord.Supplier
        }
      };

      // Three Upol steps run in order at -2000, 0 and 2000, each with 10 replicates and the same
      // delay of 5000. Changing the order changes the order in which the steps are run.
      result.sequence_calibration_parameters = new LarsSensorCalibrationParameters[]
      {
        new LarsSensorCalibrationParameters()
        {
          polarization_mode =  ESensorPolarizationMode.eSensorPolarizationMode_Upol,
          polarization_value = -2000,
          number_of_replicates = 10,
          delay = 5000
        },

        new LarsSensorCalibrationParameters()
        {
          polarization_mode =  ESensorPolarizationMode.eSensorPolarizationMode_Upol,
          polarization_value = 0,
          number_of_replicates = 10,
          delay = 5000
        }
        ,

        new LarsSensorCalibrationParameters()
        {
          polarization_mode =  ESensorPolarizationMode.eSensorPolarizationMode_Upol,
          polarization_value = 2000,
          number_of_replicates = 10,
          delay = 5000
        }
      };

      return result;
    }

    /// <summary>
    /// Returns defaults with empty resistor box and multimeter sub-records when the file is absent;
    /// otherwise it returns the first resource of the file, and the cast throws if that resource is
    /// another type.
    /// </summary>
    private DSensCalibrationInputRecord GetDSensCalibrationInputRecord()
    {
      DSensCalibrationInputRecord result = new DSensCalibrationInputRecord
      {
        ResistorBoxDataRecord = new ResistorBoxDataRecord(),
        MultiMeterDataRecord = new MultiMeterDataRecord()
      };

      if (File.Exists(_fullPath))
      {
        var input = PdkDbUtility.LoadPdkDb(_fullPath);
        result = (DSensCalibrationInputRecord)input.resources[0];
      }

      return result;
    }
  }
}
