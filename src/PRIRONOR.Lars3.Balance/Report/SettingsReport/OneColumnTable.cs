/*
 * An XML-serializable table of OneColumnRow items with label, key and column-header attributes,
 * where each row is written as a repeated OneColumnRow element. Equals checks the three header
 * attributes first and then compares the rows by position with OneColumnRow.Equals.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    [XmlRoot("OneColumnTable")]
    public class OneColumnTable
    {
        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Column1Label")]
        public string Column1Label { get; set; }

        [XmlElement("OneColumnRow")]
        public ObservableCollection<OneColumnRow> Items { get; set; }

        #region Deep Copy
        /// <summary>
        /// MemberwiseClone copies the Items reference, so the copy and the original share one
        /// collection and the same row objects. Adding or removing a row through either one shows
        /// in both.
        /// </summary>
        internal OneColumnTable Copy()
        {
            return (OneColumnTable)MemberwiseClone();
        }
        #endregion Deep Copy

        #region Compare
        /// <summary>
        /// Rows are matched by index. Two tables with the same rows in a different order are
        /// unequal.
        /// </summary>
        internal bool Equals(OneColumnTable other)
        {
            if (Label != other.Label)
            {
                return false;
            }

            if (Key != other.Key)
            {
                return false;
            }

            if (Column1Label != other.Column1Label)
            {
                return false;
            }

            // Compares Items row by row; throws if this Items is null.
            if (other.Items == null || Items.Count != other.Items.Count)
            {
                return false;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                if (!Items[i].Equals(other.Items[i]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion Compare
    }
}
