/*
 * Specializes the shared external-user sensitivity adjustment so that sensitivity mode is
 * requested only after the balance reports an approved model, and the mode manager's reported
 * state is mapped onto the adjustment's State.
 */
using PRIRONOR.Lars3.Balance.MarcoPolo.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Sics;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.ME_E.Adjustment.ExternalUserSensitivity
{
    public class ExternalUserSensitivityAdjustment : PRIRONOR.Lars3.Balance.MarcoPolo.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustment
    {
        /// <summary>
        /// All dependencies pass straight to the base constructor; the override reads them back
        /// through Balance and BalanceModeManager.
        /// </summary>
        public ExternalUserSensitivityAdjustment(ISicsClient sicsClient,IBalance balance, IBalanceModeManager balanceModeManager) : base(sicsClient, balance, balanceModeManager)
        {

        }





        /// <summary>
        /// EnsureModeAsync attempts to turn on sensitivity mode when the balance model is approved.
        /// </summary>
        public override async Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            // When the model is not approved, no mode is requested and State keeps its current
            // value.
            if (await Balance.IsApprovedModel(cancellationToken))
            {
                // The callback treats an Idle manager state as Failed and every other state as
                // Ready.
                await BalanceModeManager.EnsureModeAsync(BalanceMode.Sensitivity,
                    state => this.State = state == BalanceModeManagerState.Idle ? BaseClasses.Sensitivity.Adjustment.SensitivityAdjustmentState.Failed : BaseClasses.Sensitivity.Adjustment.SensitivityAdjustmentState.Ready,
                    cancellationToken);
            }
        }



    }
}
