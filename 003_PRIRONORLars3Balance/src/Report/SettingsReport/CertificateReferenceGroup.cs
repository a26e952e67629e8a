using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// The certificate references of the settings report, entered by the user.
    /// </summary>
    public class CertificateReferenceGroup
    {
        public string Key { get; set; }

        public string Label { get; set; }

        public ObservableCollection<CertificateReferenceItem> Items { get; set; } = new ObservableCollection<CertificateReferenceItem>();

        public bool IsEditable { get; set; }
    }
}
