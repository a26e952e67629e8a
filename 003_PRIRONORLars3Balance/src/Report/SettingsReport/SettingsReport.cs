using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// The settings report of a balance: its groups in the order they are shown.
    /// </summary>
    public class SettingsReport
    {
        public List<SettingsGroup> Groups { get; set; } = new List<SettingsGroup>();
    }
}
