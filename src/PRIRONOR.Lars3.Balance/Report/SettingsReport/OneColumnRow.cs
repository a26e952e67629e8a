/*
 * An XML-serializable row that holds a label, a key and one value column, all written as
 * attributes. It has a field-by-field copy and an equality check over the three strings.
 */
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Stores row item for One Column Table
    /// </summary>
    [XmlRoot("OneColumnRow")]
    public class OneColumnRow
    {
        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Column1")]
        public string Column1 { get; set; }

        #region Deep Copy
        /// <summary>
        /// MemberwiseClone copies the three string references. Because strings are immutable,
        /// assigning a property on the copy never changes the original.
        /// </summary>
        internal OneColumnRow Copy()
        {
            return (OneColumnRow)MemberwiseClone();
        }
        #endregion Deep Copy

        #region Compare
        /// <summary>
        /// This is an overload, not an override of object.Equals. It uses ordinal string ==, so two
        /// null values match. A null other throws.
        /// </summary>
        internal bool Equals(OneColumnRow other)
        {
            if (Label != other.Label)
            {
                return false;
            }

            if (Key != other.Key)
            {
                return false;
            }

            return Column1 == other.Column1;
        }
        #endregion Compare
    }
}
