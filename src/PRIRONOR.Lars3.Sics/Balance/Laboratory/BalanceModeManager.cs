using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// Switches the laboratory balance between its user (normal) and service mode over XP0600.
    /// The activities ask for BalanceMode.User or BalanceMode.Service (the DropLet service jobs for
    /// BalanceMode.ExpertUser, the service mode too); the balance reports NormalMode or ServiceMode.
    /// </summary>
    public class BalanceModeManager : IBalanceModeManager, ISharedExtension
    {
        private readonly IBalance _balance;
        private readonly ISicsClient _sicsClient;

        public BalanceModeManager(IBalance balance, ISicsClient sicsClient)
        {
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));
            _balance = balance;
            _sicsClient = sicsClient;
        }

        /// <summary>
        /// Does nothing when the balance is already in the mode; the service mode needs the
        /// service command set unlocked first.
        /// </summary>
        public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            var target = mode == BalanceMode.Service || mode == BalanceMode.ServiceMode || mode == BalanceMode.ExpertUser ? BalanceMode.ServiceMode : BalanceMode.NormalMode;
            if (await _balance.GetBalanceModeAsync(cancellationToken) == target)
            {
                return;
            }

            if (target == BalanceMode.ServiceMode)
            {
                await ((ISicsProcessor)_sicsClient).UnlockCommandSet(cancellationToken, CommandSet.Service);
            }

            stateHandler?.Invoke(BalanceModeManagerState.SwitchingMode);
            await _balance.SetBalanceModeAsync(target, cancellationToken, true);
        }
    }
}
