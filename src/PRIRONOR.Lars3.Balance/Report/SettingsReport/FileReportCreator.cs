using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Reads the settings report from a file the balance exported (<see cref="FileName"/>, an XML
    /// serialized <see cref="SettingsReport"/>) instead of asking the balance, and adds the
    /// editable environment group with what the balance does not know, the anti-static kit.
    /// The settings report activity sets the file of the mode it reads.
    /// </summary>
    public class FileReportCreator : IReportCreator
    {
        public string FileName { get; set; }

        public virtual Task<SettingsReport> CreateAsync(CancellationToken cancellationToken, string title, string[] groupKeys)
        {
            cancellationToken.ThrowIfCancellationRequested();

            SettingsReport report;
            using (var stream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            {
                report = (SettingsReport)new XmlSerializer(typeof(SettingsReport)).Deserialize(stream);
            }

            SettingsGroup header = report.Groups.Find(g => g.Key == "BalanceConfigurationExportHeader");
            if (header != null)
            {
                header.Value = title;
            }

            report.Groups.Add(new SettingsGroup
            {
                Key = "EnvironmentalConditions",
                Label = Text.EnvironmentalConditions,
                Items = new ObservableCollection<SettingsItem> { NewAntiStaticKitSettingsItem() },
                IsEditable = true
            });

            return Task.FromResult(report);
        }

        protected virtual SettingsItem NewAntiStaticKitSettingsItem()
        {
            var valueOptions = new List<string> { Text.SelectOrType, SettingsItem.NaValue, "Balance:Yes", "Balance:No" };
            return new SettingsItem
            {
                Key = "AntiStaticKit",
                Label = Text.AntiStaticKit,
                Value = valueOptions[0],
                ValueOptions = valueOptions,
                IsEditable = true
            };
        }
    }
}
