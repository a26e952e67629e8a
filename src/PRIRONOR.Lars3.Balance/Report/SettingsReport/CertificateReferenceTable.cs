using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// The certificate references of a V2 report: type, id and profile used, one row each.
    /// </summary>
    [XmlRoot("CertificateReferenceTable")]
    public class CertificateReferenceTable
    {
        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Column1Label")]
        public string Column1Label { get; set; }

        [XmlAttribute("Column2Label")]
        public string Column2Label { get; set; }

        [XmlAttribute("Column3Label")]
        public string Column3Label { get; set; }

        [XmlElement("CertificateReferenceRow")]
        public ObservableCollection<CertificateReferenceTableRow> Items { get; set; } = new ObservableCollection<CertificateReferenceTableRow>();
    }

    /// <summary>
    /// One certificate reference: Column1 the type, Column2 the id, Column3 the profile used.
    /// </summary>
    public class CertificateReferenceTableRow : Column3RGB
    {
        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Column1")]
        public string Column1 { get; set; }

        [XmlAttribute("Column2")]
        public string Column2 { get; set; }

        [XmlAttribute("Column3")]
        public string Column3 { get; set; }
    }
}
