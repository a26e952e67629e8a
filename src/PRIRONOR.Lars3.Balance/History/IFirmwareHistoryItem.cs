using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// A firmware entry of the balance history: the software and its version.
    /// </summary>
    public interface IFirmwareHistoryItem : IHistoryItem
    {
        bool HasDetails { get; }

        string SoftwareId { get; }

        string Version { get; }
    }
}
