using System.Linq;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// What of a settings report goes into the export: no items that have no value at all, and
    /// without the as-found/as-left feature no as-found values.
    /// </summary>
    public class SettingsReportExportFilter
    {
        public void Filter(SettingsReport report, bool useAsFoundAsLeftFeature)
        {
            foreach (SettingsGroup group in report.Groups)
            {
                foreach (SettingsItem item in group.Items.Where(i => i.Value == null && i.ValueAsFound == null).ToList())
                {
                    group.Items.Remove(item);
                }

                if (!useAsFoundAsLeftFeature)
                {
                    foreach (SettingsItem item in group.Items)
                    {
                        item.ValueAsFound = null;
                    }
                }
            }
        }
    }
}
