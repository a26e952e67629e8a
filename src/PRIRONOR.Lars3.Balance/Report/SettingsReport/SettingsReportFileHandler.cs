using System;
using System.IO;
using System.Xml.Serialization;
using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Files of the settings reports: a suspended report waits in a folder of its device until it
    /// is resumed; an exported report is written to the device's export folder
    /// (<see cref="OutputPath"/>), from where it is uploaded.
    /// </summary>
    public class SettingsReportFileHandler
    {
        private readonly string _basePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"PelnoTro\DSM\LARS III", "SettingsReports");

        /// <summary>
        /// The folder the last export was written to.
        /// </summary>
        public string OutputPath { get; private set; }

        public SettingsReport LoadSuspendedReport(IDsmDevice device, string fileName)
        {
            return Load<SettingsReport>(Path.Combine(SuspendedPath(device), fileName));
        }

        public SettingsReportV2 LoadSuspendedReportV2(IDsmDevice device, string fileName)
        {
            return Load<SettingsReportV2>(Path.Combine(SuspendedPath(device), fileName));
        }

        public void SuspendReport(IDsmDevice device, string fileName, SettingsReport report)
        {
            Save(Path.Combine(SuspendedPath(device), fileName), report);
        }

        public void SuspendReport(IDsmDevice device, string fileName, SettingsReportV2 report)
        {
            Save(Path.Combine(SuspendedPath(device), fileName), report);
        }

        /// <summary>
        /// Deletes the suspended file, if there is one.
        /// </summary>
        public void RemoveTempFile(IDsmDevice device, string fileName)
        {
            string path = Path.Combine(SuspendedPath(device), fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Writes the report into the device's export folder and drops its suspended copy.
        /// </summary>
        public void ExportReport(IDsmDevice device, SettingsReportV2 report, string fileName)
        {
            OutputPath = Path.Combine(_basePath, "Export", device.SerialNumber ?? string.Empty);
            Save(Path.Combine(OutputPath, fileName), report);
            RemoveTempFile(device, fileName);
        }

        private string SuspendedPath(IDsmDevice device)
        {
            return Path.Combine(_basePath, "Suspended", device.SerialNumber ?? string.Empty);
        }

        private static T Load<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static void Save(string path, object report)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new XmlSerializer(report.GetType()).Serialize(stream, report);
            }
        }
    }
}
