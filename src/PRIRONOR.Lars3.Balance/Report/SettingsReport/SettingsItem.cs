using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// One setting of the settings report: its key, the label shown and the value read from the
    /// balance (or entered by the user when the item is editable, from the value options).
    /// </summary>
    public class SettingsItem : ObservableObject
    {
        /// <summary>
        /// The value option that says the setting does not apply.
        /// </summary>
        public const string NaValue = "Balance:NA";

        private string _value;
        private string _valueAsFound;

        public string Key { get; set; }

        public string Label { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// The value found before the service, where the report shows found and left values.
        /// </summary>
        public string ValueAsFound
        {
            get { return _valueAsFound; }
            set
            {
                _valueAsFound = value;
                RaisePropertyChanged(nameof(ValueAsFound));
            }
        }

        /// <summary>
        /// The values the user may choose from; null for a value read from the balance.
        /// </summary>
        public List<string> ValueOptions { get; set; }

        public bool IsEditable { get; set; }
    }
}
