/*
 * Builds the import record for a burette calibration. It combines the burette serial number passed
 * in, a calibration input file holding the burette volume, the D-Drive serial and the balance
 * set-up, and the test type, which picks the target volume and the replicate count. The base class
 * writes the record as import.xml through CreateConfigFilesAndGetFileNames. The input file is read
 * again on every call to GetInputRecord.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using System.IO;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
  public class BuretteCalibrationSettings : ModuleTestBaseSettings
  {
    private readonly string _buretteSerialNumber;
    private string _path => CommonBaseConstants.CertificateExportStoragePath;
    /// <summary>
    /// Location of the calibration input file under the certificate export storage path; it is
    /// worked out again on each access.
    /// </summary>
    private string _fullPath => Path.Combine(_path, AquariusConstants.BuretteCalibrationInputFileName);

    /// <param name="buretteSerialNumber"></param>
    /// <param name="testType"></param>
    public BuretteCalibrationSettings(string buretteSerialNumber,
                                      AquariusTest testType) : base(testType)
    {
      _buretteSerialNumber = buretteSerialNumber;
    }

    protected override GenericRecord GetInputRecord()
    {
      var lbci
          = GetBuretteCalibrationInputRecord();

      // The burette serial comes from the constructor, not from the file. Volume is always given
      // in millilitres, and the D-Drive and balance identity come from the input file.
      var result = new LarsBuretteCalibrationRecord()
      {
        burette = new LarsBurette()
        {
          snr = _buretteSerialNumber,
          volume = lbci.Volume,
          volume_unit = ECommonUnit.ml
        },
        ddrive = new LarsDDrive()
         {
           snr = lbci.DDriveSerialNumber
         },
        balance = new LarsBalanceInputRecord()
         {
           snr = lbci.BalanceRecord.SerialNumber,
           info = lbci.BalanceRecord.BalanceModel
         }
      };

      // Balance fields are set only when BalanceConnected parses as an enum name. When it does not
      // parse, connected, type and serial settings are all left at their record defaults.
      if (System.Enum.TryParse(lbci.BalanceRecord.BalanceConnected, out BalanceConnected bc))
      {
        if (bc == BalanceConnected.Yes)
        {
          result.balance.connected = true;
          // The balance type is stored only when it parses, and the RS232 block below is entered
          // only when the parsed value is RS232.
          if (System.Enum.TryParse(lbci.BalanceRecord.BalanceTypeRecord.BalanceType, out EBalanceType ebt))
          {
            result.balance.balance_type = ebt;
          }
          if (ebt == EBalanceType.eBalanceType_RS232)
          {
            var rs232    = lbci.BalanceRecord.BalanceTypeRecord.Rs232Record;

            // Each serial setting is parsed on its own, so one value that cannot be read leaves
            // only that field unset while the rest are still copied.
            if (System.Enum.TryParse(rs232.BaudRate, out EBaudRate br))
            {
              result.balance.baud_rate = br;
            }
            if (System.Enum.TryParse(rs232.DataBits, out EDataBits db))
            {
              result.balance.data_bits = db;
            }
            if (System.Enum.TryParse(rs232.StopBits, out EStopBits sb))
            {
              result.balance.stop_bits = sb;
            }
            if (System.Enum.TryParse(rs232.Parity, out EParity p))
            {
              result.balance.parity = p;
            }
            if (System.Enum.TryParse(rs232.FlowControl, out EFlowControl fc))
            {
              result.balance.flow_control = fc;
            }
          }
        }
        else if (bc == BalanceConnected.No)
        {
          result.balance.connected = false;
        }
      }

      // Both stay 0 when the test type matches none of the cases below.
      decimal rtv_ds         = 0m;
      long numberOfReplicate = 0;
      // Plain and reference runs trade replicates against volume: 10 % uses 10 replicates, 50 %
      // uses 6 and 100 % uses 5. ISO runs always use 10, so CalibrateISOBurette50Percent gives 50
      // % with 10 replicates.
      switch (TestType)
      {
        case AquariusTest.CalibrateBurette10Percent:
        case AquariusTest.CalibrateReferenceBurette10Percent:
        case AquariusTest.CalibrateISOBurette10Percent:
        {
          rtv_ds            = 10;
          numberOfReplicate = 10;
          break;
        }
        case AquariusTest.CalibrateBurette50Percent:
        case AquariusTest.CalibrateReferenceBurette50Percent:
        {
          rtv_ds            = 50;
          numberOfReplicate = 6;
          break;
        }
        case AquariusTest.CalibrateBurette100Percent:
        case AquariusTest.CalibrateReferenceBurette100Percent:
        {
          rtv_ds            = 100;
          numberOfReplicate = 5;
          break;
        }
        case AquariusTest.CalibrateISOBurette50Percent:
        {
          rtv_ds            = 50;
          numberOfReplicate = 10;
          break;
        }
        case AquariusTest.CalibrateISOBurette100Percent:
        {
          rtv_ds            = 100;
          numberOfReplicate = 10;
          break;
        }
      }

      // A single parameter set is sent. The target volume is relative, in percent of the burette
      // volume unit above, and reset_to_zero is always false.
      result.sequence_main_result = new LarsBuretteCalibrationParameters[]
      {
        new LarsBuretteCalibrationParameters
        {
          number_of_replicates=numberOfReplicate,
          rel_target_volume = new decfloat(rtv_ds),
          rel_target_volume_unit = ECommonUnit.percent,
          reset_to_zero = false
        }
      };

      return result;
    }

    /// <summary>
    /// When the input file is absent, defaults with empty sub-records are returned. When it is
    /// present, they are replaced wholesale by the file's first resource, and the explicit cast
    /// throws if that resource is another type.
    /// </summary>
    protected BuretteCalibrationInputRecord GetBuretteCalibrationInputRecord()
    {
      BuretteCalibrationInputRecord result = new BuretteCalibrationInputRecord
      {
        Burette10MLDataRecord = new BuretteDataRecord(),
        Burette5MLDataRecord = new BuretteDataRecord(),
        Burette2MLDataRecord = new BuretteDataRecord(),
        BalanceRecord = new BalanceRecord()
      };

      if (File.Exists(_fullPath))
      {
        var input = PdkDbUtility.LoadPdkDb(_fullPath);
        result = (BuretteCalibrationInputRecord)input.resources[0];
      }

      return result;
    }
  }
}
