using PRIRONOR.Lars3.History;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// The firmware versions the balance has run (items of <see cref="IFirmwareHistoryItem"/>),
    /// read when the activity opens.
    /// </summary>
    public class FirmwareHistoryActivity : HistoryActivity
    {
        public FirmwareHistoryActivity(IHistoryProvider historyProvider, ICore core)
            : base(historyProvider)
        {
            Core = core;
        }

        protected ICore Core { get; }

        public override string Name => Text.FirmwareHistoryTitle;
    }
}
