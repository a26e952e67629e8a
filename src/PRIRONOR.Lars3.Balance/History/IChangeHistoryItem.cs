using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// One change of a balance setting in the balance's change history.
    /// </summary>
    public interface IChangeHistoryItem : IHistoryItem
    {
    }
}
