/*
 * An XML-serializable table of label, key and two value columns, with rows written as
 * LabeledTwoColumnsWithSpaceRow elements. Copy makes an independent copy by serializing and
 * deserializing. Equals compares the header attributes and then the rows by position. The two bulk
 * methods pass each row's value from one column to the other, in either direction.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    [XmlRoot("LabeledTwoColumnsWithSpaceTable")]
    public class ParameterSettingsTable
    {
        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Column1Label")]
        public string Column1Label { get; set; }

        [XmlAttribute("Column2Label")]
        public string Column2Label { get; set; }

        [XmlElement("LabeledTwoColumnsWithSpaceRow")]
        public ObservableCollection<ParameterSettingsTableRow> Items { get; set; }

        #region Deep Copy
        /// <summary>
        /// Deep copy: the copy gets its own Items collection and row objects.
        /// </summary>
        internal ParameterSettingsTable Copy()
        {
            // A round trip through XmlSerializer gives a new Items collection and new rows. Only
            // the members the serializer writes reach the copy.
            XmlSerializer serializer = new XmlSerializer(typeof(ParameterSettingsTable));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                // The stream is rewound after writing. Without this, Deserialize would start at
                // the end of the data and fail.
                stream.Position = 0;
                return (ParameterSettingsTable)serializer.Deserialize(stream);
            }
        }
        #endregion Deep Copy

        #region Compare
        /// <summary>
        /// Either table's Items being null throws rather than returning false.
        /// </summary>
        internal bool Equals(ParameterSettingsTable other)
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

            if (Column2Label != other.Column2Label)
            {
                return false;
            }

            // ObservableCollection does not override Equals, so the rows are compared one by one.
            if (Items.Count != other.Items.Count)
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


        /// <summary>
        /// Sets every row's Column2 to its Column1, through
        /// ParameterSettingsTableRow.CopyAsFoundToAsLeft. An empty Items does nothing and a null
        /// Items throws.
        /// </summary>
        public void CopyAsFoundToAsLeft()
        {
            foreach (ParameterSettingsTableRow row in Items)
            {
                row.CopyAsFoundToAsLeft();
            }
        }

        /// <summary>
        /// Sets every row's Column1 to its Column2, the reverse of CopyAsFoundToAsLeft.
        /// </summary>
        public void CopyAsLeftToAsFound()
        {
            foreach (ParameterSettingsTableRow row in Items)
            {
                row.CopyAsLeftToAsFound();
            }
        }
        
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances in Copy and
        /// when reading files.
        /// </summary>
        public ParameterSettingsTable()
        {
        }
    }
}
