/*
 * Holds a page break's label and key, both read and written as XML attributes of a PageBreak
 * element.
 */
using System;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    [XmlRootAttribute("PageBreak")]
    public class PageBreak
    {
        [XmlAttribute("Label")]
        public String Label { get; set; }

        [XmlAttribute("Key")]
        public String Key { get; set; }
    }
}
