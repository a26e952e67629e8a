using System.Collections.Generic;
using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// Firmware-history variant of the history view model: the firmware of each component, read
    /// when the activity opens; one row per component is exported.
    /// </summary>
    public class FirmwareHistoryActivityViewModel : HistoryActivityViewModel
    {
        public FirmwareHistoryActivityViewModel(FirmwareHistoryActivity activity) : base(activity)
        {
        }

        protected override IEnumerable<string[]> ExportItem(IHistoryItem item)
        {
            var firmware = (IFirmwareHistoryItem)item;
            return new[] { new[] { firmware.Name, firmware.SoftwareId, firmware.Version, firmware.Timestamp.ToString() } };
        }
    }
}
