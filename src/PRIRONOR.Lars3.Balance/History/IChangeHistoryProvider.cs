using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// Reads the change history (items of <see cref="IChangeHistoryItem"/>) from the balance.
    /// </summary>
    public interface IChangeHistoryProvider : IHistoryProvider
    {
    }
}
