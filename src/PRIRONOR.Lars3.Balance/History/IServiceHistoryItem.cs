using System;
using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// A service entry of the balance history.
    /// </summary>
    public interface IServiceHistoryItem : IHistoryItem
    {
        bool HasDetails { get; }

        DateTime NextServiceDate { get; }

        string ServiceTechnicianName { get; }
    }
}
