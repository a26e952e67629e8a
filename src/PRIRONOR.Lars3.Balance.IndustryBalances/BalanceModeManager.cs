/*
 * Balance mode manager whose EnsureModeAsync completes at once. It sends no command and never
 * calls the state handler, so any requested mode is treated as already in place.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class BalanceModeManager
        : ObservableObject, IBalanceModeManager, ISharedExtension
    {
        public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            await Task.FromResult(0);
        }
    }
}
