using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Ana.pHMeter
{
    /// <summary>
    /// Brings the pH meter into a mode through its balance interface (the mode command XP0600).
    /// One instance is shared while the device is loaded.
    /// </summary>
    public class BalanceModeManager : IBalanceModeManager, ISharedExtension
    {
        private readonly IBalance _balance;

        public BalanceModeManager(IBalance balance)
        {
            if (balance == null)
                throw new ArgumentNullException(nameof(balance));
            _balance = balance;
        }

        /// <summary>
        /// Does nothing when the instrument is already in the mode; otherwise reports the switch and
        /// switches.
        /// </summary>
        public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            if (await _balance.GetBalanceModeAsync(cancellationToken) == mode)
                return;

            stateHandler?.Invoke(BalanceModeManagerState.SwitchingMode);
            await _balance.SetBalanceModeAsync(mode, cancellationToken);
        }
    }
}
