using System.Collections.ObjectModel;
using System.Linq;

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

        /// <summary>
        /// Adds an empty certificate reference with a key of its own and returns it.
        /// </summary>
        public CertificateReferenceItem AddItem_Get()
        {
            int number = 0;
            while (Items.Any(item => item.Key == "CertificateReferenceItem" + number))
            {
                number++;
            }

            var newItem = new CertificateReferenceItem { Key = "CertificateReferenceItem" + number };
            Items.Add(newItem);
            return newItem;
        }
    }
}
