/*
 * Describes a labelled two-column table in the settings report. It is serialized as a
 * TwoColumnTable element with its labels as attributes and each row as a repeated TwoColumnRow
 * child element with no wrapper.
 */
using System;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    [XmlRootAttribute("TwoColumnTable")]
    public class TwoColumnTable
    {
        [XmlAttribute("Label")]
        public String Label { get; set; }

        [XmlAttribute("Key")]
        public String Key { get; set; }

        [XmlAttribute("Column1Label")]
        public String Column1Label { get; set; }

        [XmlAttribute("Column2Label")]
        public String Column2Label { get; set; }

        [XmlElementAttribute("TwoColumnRow")]
        public System.Collections.ObjectModel.ObservableCollection<TwoColumnRow> Items { get; set; }

        /// <summary>
        /// This is a shallow copy, so it holds the same Items collection as the original, and
        /// adding or removing rows through either object affects both.
        /// </summary>
        internal TwoColumnTable Copy()
        {
            return (TwoColumnTable)this.MemberwiseClone();
        }

        /// <summary>
        /// Tables match when all four labels match and their rows match pairwise in order using
        /// TwoColumnRow.Equals. Both Items collections must be non-null.
        /// </summary>
        internal bool Equals(TwoColumnTable other)
        {
            if (Label != other.Label) return false;
            if (Key != other.Key) return false;
            if (Column1Label != other.Column1Label) return false;
            if (Column2Label != other.Column2Label) return false;
            // ObservableCollection does not override Equals, so the rows are compared one by one.
            if (Items.Count != other.Items.Count) return false;
            for (int i = 0; i < Items.Count; i++)
            {
                if (!Items[i].Equals(other.Items[i])) return false;
            }
            return true;
        }
    }
}
