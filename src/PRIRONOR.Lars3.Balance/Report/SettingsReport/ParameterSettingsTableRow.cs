/*
 * A serializable row with key, label and two value columns that extends Column2RGB. It offers a
 * member copy, an equality check over its four own strings, and methods that copy one column's
 * value into the other.
 */
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    public class ParameterSettingsTableRow : Column2RGB
    {
        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Column1")]
        public string Column1 { get; set; }

        [XmlAttribute("Column2")]
        public string Column2 { get; set; }

        #region Deep Copy
        /// <summary>
        /// MemberwiseClone also copies the fields inherited from Column2RGB.
        /// </summary>
        internal ParameterSettingsTableRow Copy()
        {
            return (ParameterSettingsTableRow)MemberwiseClone();
        }
        #endregion Deep Copy

        #region Compare
        /// <summary>
        /// Only the four strings declared here are compared. Members inherited from Column2RGB do
        /// not affect the result.
        /// </summary>
        internal bool Equals(ParameterSettingsTableRow other)
        {
            if (Label != other.Label)
            {
                return false;
            }

            if (Key != other.Key)
            {
                return false;
            }

            if (Column1 != other.Column1)
            {
                return false;
            }

            return Column2 == other.Column2;
        }

        #endregion Compare

        /// <summary>
        /// After this call both columns hold the Column1 value. Column2's earlier value is lost.
        /// </summary>
        public void CopyAsFoundToAsLeft()
        {
            Column2 = Column1;
        }

        public void CopyAsLeftToAsFound()
        {
            Column1 = Column2;
        }
    }
}
