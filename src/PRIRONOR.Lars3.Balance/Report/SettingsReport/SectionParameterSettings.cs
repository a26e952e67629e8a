using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// One section of a V2 settings report; it holds the tables its kind needs: text rows
    /// (<see cref="OneColumnTable"/>), settings with their as-found and as-left values
    /// (<see cref="ParamSettingsTables"/>), certificate references or the remarks.
    /// </summary>
    public class SectionParameterSettings
    {
        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlElement("OneColumnTable")]
        public OneColumnTable OneColumnTable { get; set; }

        [XmlElement("LabeledTwoColumnsWithSpaceTable")]
        public List<ParameterSettingsTable> ParamSettingsTables { get; set; } = new List<ParameterSettingsTable>();

        [XmlElement("CertificateReferenceTable")]
        public CertificateReferenceTable CertRefTable { get; set; }

        [XmlElement("OneColumnNoGridTable")]
        public OneColumnTable OneColumnNoGridTable { get; set; }
    }
}
