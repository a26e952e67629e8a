/*
 * User-mode counterpart of the service variant: EnsureModeAsync requests user mode from the mode
 * manager, reporting AwaitingModeSwitch as is and every other manager state as SwitchingMode. Each
 * change reaches the activity through the State notification, while Execute stays abstract for
 * concrete adjustments.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    //base class for sensitivity adjustment in user mode
    public abstract class UserSensitivityAdjustmentBase : SensitivityAdjustmentBase
    {
        public UserSensitivityAdjustmentBase(IBalance balance, IBalanceModeManager balanceModeManager) 
            : base(balance, balanceModeManager)
        {
        }
        public abstract override Task Execute(CancellationToken cancellationToken);

        public async override Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            await BalanceModeManager.EnsureModeAsync(BalanceMode.User,
                state => State = state == BalanceModeManagerState.AwaitingModeSwitch
                    ? SensitivityAdjustmentState.AwaitingModeSwitch : SensitivityAdjustmentState.SwitchingMode, cancellationToken);
        }
    }
}
