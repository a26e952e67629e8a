/*
 * Service-mode variant of the adjustment: Execute stays abstract, and EnsureModeAsync asks the
 * mode manager for service mode before measuring. The manager's progress callback is mapped onto
 * State: AwaitingModeSwitch passes through, and any other reported state shows as SwitchingMode,
 * which the activity keeps out of its step log.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    //base class for sensitivity adjustment in service mode
    public abstract class ServiceSensitivityAdjustmentBase : SensitivityAdjustmentBase
    {
        public ServiceSensitivityAdjustmentBase(IBalance balance, IBalanceModeManager balanceModeManager) 
            : base(balance, balanceModeManager)
        {
        }
        public abstract override Task Execute(CancellationToken cancellationToken);

        public async override Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            await BalanceModeManager.EnsureModeAsync(BalanceMode.Service, 
                state => State = state == BalanceModeManagerState.AwaitingModeSwitch 
                    ? SensitivityAdjustmentState.AwaitingModeSwitch : SensitivityAdjustmentState.SwitchingMode, cancellationToken);
        }
    }
}
