using System;
using System.IO;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses
{
    /// <summary>
    /// Folders the analytical device parts keep their files in: tool and configuration data, exported
    /// certificates and calibrations, and the temporary files exchanged with the instrument.
    /// Each folder is created when it is first asked for, so callers can write into it at once.
    /// </summary>
    public static class CommonBaseConstants
    {
        /// <summary>
        /// Root of the data folders. Defaults to the machine-wide application data folder.
        /// </summary>
        public static string DataRootPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIRONOR", "Lars3", "AnaNewDevices");

        /// <summary>
        /// Root of the temporary folders. Defaults to the temporary folder of the user.
        /// </summary>
        public static string TempRootPath { get; set; } = Path.Combine(Path.GetTempPath(), "PRIRONOR.Lars3");

        /// <summary>
        /// Service tool and test equipment data files (one file per tool).
        /// </summary>
        public static string ConfigDataPath => Ensure(Path.Combine(DataRootPath, "ConfigData"));

        /// <summary>
        /// Storage of exported certificates, calibrations and data exports.
        /// </summary>
        public static string CertificateExportStoragePath => Ensure(Path.Combine(DataRootPath, "Export"));

        /// <summary>
        /// Storage of the NineFocus calibration spreadsheets.
        /// </summary>
        public static string NinefocusCalibrationExcelStoragePath => Ensure(Path.Combine(CertificateExportStoragePath, "NineFocusCalibration"));

        /// <summary>
        /// Result files pulled from the instrument while a certificate or test is prepared.
        /// </summary>
        public static string CertificateTempPath => Ensure(Path.Combine(TempRootPath, "Certificate"));

        /// <summary>
        /// Files written before they are pushed to the instrument (e.g. import.xml).
        /// </summary>
        public static string StdTempPath => Ensure(TempRootPath);

        private static string Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
