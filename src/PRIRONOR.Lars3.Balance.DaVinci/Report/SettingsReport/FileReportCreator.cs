/*
 * Reads single values from a saved settings-report XML file and supplies the option list for the
 * anti-static kit item. GetBridgeSerialNumber and GetSoftwareVersion both go through GetValue,
 * which deserializes the whole file named by the inherited FileName on every call. Each lookup
 * therefore reopens and rereads the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;

namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    public class FileReportCreator : Balance.Report.SettingsReport.FileReportCreator, IReportCreator
    {
        public string GetBridgeSerialNumber()
        {
            return GetValue("BalanceInfoHeader", "BridgeSerialNumber");
        }

        public string GetSoftwareVersion()
        {
            return GetValue("BalanceInfoHeader", "BalanceSoftwareVersion");
        }

        /// <summary>
        /// The file is opened read-only and closed before the lookup, so the stream is released
        /// even if the lookup below throws.
        /// </summary>
        public string GetValue(string groupKey, string itemKey)
        {
            var serializer = new XmlSerializer(typeof(Balance.Report.SettingsReport.SettingsReport));

            Balance.Report.SettingsReport.SettingsReport report;

            using (var filestream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            {
                report = (Balance.Report.SettingsReport.SettingsReport) serializer.Deserialize(filestream);
            }

            // Single throws InvalidOperationException when no group or item has the key, or more
            // than one does. CreateReport_Actual turns that into its "file not valid" message.
            return report.Groups.Single(group => group.Key == groupKey).Items.Single(item => item.Key == itemKey).Value;
        }

        protected override SettingsItem NewAntiStaticKitSettingsItem()
        {
            var valueOptions = new List<string>()
            {
                Text.SelectOrType,
                SettingsItem.NaValue,
                "Balance:External",
                "Balance:Internal",
                "Balance:InternalAndExternal"
            };

            // Value and ValueAsFound both start at valueOptions[0], the Text.SelectOrType prompt,
            // rather than at a real setting.
            var newSettingsItem = new SettingsItem
            {
                Key = "AntiStaticKit", Label = Text.AntiStaticKit, Value = valueOptions[0],
                ValueAsFound = valueOptions[0], ValueOptions = valueOptions, IsEditable = true
            };

            return newSettingsItem;
        }
    }
}
