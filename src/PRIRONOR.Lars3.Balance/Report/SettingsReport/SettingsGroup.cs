using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// A group of settings in the settings report, e.g. the instrument settings.
    /// </summary>
    public class SettingsGroup
    {
        public string Key { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// A value of the group itself, e.g. the title of the report header.
        /// </summary>
        public string Value { get; set; }

        public ObservableCollection<SettingsItem> Items { get; set; } = new ObservableCollection<SettingsItem>();

        public bool IsVisible { get; set; }

        public bool IsEditable { get; set; }
    }
}
