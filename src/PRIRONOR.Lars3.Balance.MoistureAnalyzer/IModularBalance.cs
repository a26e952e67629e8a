using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    /// <summary>
    /// The moisture analyzer as its balance state and activities use it: the modular balance with
    /// the mode it is switching to, its automated door and the terminal and network reads of the
    /// analyzer.
    /// </summary>
    public interface IModularBalance : PRIRONOR.Lars3.Balance.IModularBalance
    {
        /// <summary>
        /// The mode last requested with SetBalanceModeAsync.
        /// </summary>
        BalanceMode TargetBalanceMode { get; }

        Task<bool> HasAutomatedDoor(CancellationToken cancellationToken);

        Task<string> GetTerminalMemoryBadDataBlocks(CancellationToken cancellationToken);

        Task<string> GetServiceCounter(CancellationToken cancellationToken);

        Task<Tuple<string, string>[]> GetMacAddressAsync(CancellationToken cancellationToken);
    }
}
