/*
 * Describes one row of a two-column settings report as an XML element, with its label, key, two
 * cell texts and per-column red, green and blue strings all as attributes. The colour strings come
 * from a chain of base classes. Each level adds three attributes for one more column, so a class
 * gets colours for as many columns as the level it derives from.
 */
using System;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    [XmlRootAttribute("TwoColumnRow")]
    public class TwoColumnRow : Column2RGB
    {
        [XmlAttribute("Label")]
        public String Label { get; set; }

        [XmlAttribute("Key")]
        public String Key { get; set; }

        [XmlAttribute("Column1")]
        public String Column1 { get; set; }

        [XmlAttribute("Column2")]
        public String Column2 { get; set; }


        /// <summary>
        /// MemberwiseClone makes a shallow copy. Each string property shown here can then be
        /// reassigned on either object without affecting the other.
        /// </summary>
        internal TwoColumnRow Copy()
        {
            return (TwoColumnRow)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares only the label, key and two cell texts, using ordinal string equality where two
        /// nulls match; the colour strings are ignored, and a null other throws.
        /// </summary>
        internal bool Equals(TwoColumnRow other)
        {
            if (Label != other.Label) return false;
            if (Key != other.Key) return false;
            if (Column1 != other.Column1) return false;
            return Column2 == other.Column2;
        }
    }

    public class Column1RGB : ObservableObject
    {
        [XmlAttribute("Column1R")]
        public String Column1R { get; set; }

        [XmlAttribute("Column1G")]
        public String Column1G { get; set; }

        [XmlAttribute("Column1B")]
        public String Column1B { get; set; }
    }

    public class Column2RGB : Column1RGB
    {
        [XmlAttribute("Column2R")]
        public String Column2R { get; set; }

        [XmlAttribute("Column2G")]
        public String Column2G { get; set; }

        [XmlAttribute("Column2B")]
        public String Column2B { get; set; }
    }

    public class Column3RGB : Column2RGB
    {
        [XmlAttribute("Column3R")]
        public String Column3R { get; set; }

        [XmlAttribute("Column3G")]
        public String Column3G { get; set; }

        [XmlAttribute("Column3B")]
        public String Column3B { get; set; }
    }

    public class Column4RGB : Column3RGB
    {
        [XmlAttribute("Column4R")]
        public String Column4R { get; set; }

        [XmlAttribute("Column4G")]
        public String Column4G { get; set; }

        [XmlAttribute("Column4B")]
        public String Column4B { get; set; }
    }

}
