using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Brings the balance into the mode an activity needs, reporting each step of the switch.
    /// </summary>
    public interface IBalanceModeManager
    {
        /// <summary>
        /// Does nothing when the balance is already in the mode; otherwise switches it and calls
        /// stateHandler with each step.
        /// </summary>
        Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken);
    }
}
