using System;

namespace PRIRONOR.Lars3.History
{
    /// <summary>
    /// One entry of a history list; the list sorts and exports entries by these properties and by
    /// any other public property of the concrete item.
    /// </summary>
    public interface IHistoryItem
    {
        string Name { get; }

        DateTime Timestamp { get; }
    }
}
