using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Reads the adjustment history of a balance (service records first, then user records).
    /// </summary>
    public interface IAdjustmentHistoryProvider : IHistoryProvider
    {
    }
}
