/*
 * Specializes the shared external-service sensitivity adjustment so that each run first marks its
 * state as Adjusting and then hands execution to the inherited logic.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustment : 
        PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustment
    {

        public ExternalServiceSensitivityAdjustment(PRIRONOR.Lars3.Sics.ISicsClient sicsClient,
                                                    IBalance balance,
                                                    IBalanceModeManager balanceModeManager)
            : base(sicsClient, balance, balanceModeManager)
        {
        }

        public override async Task Execute(CancellationToken cancellationToken)
        {
            // Set before awaiting the base run, so State reads Adjusting throughout that run
            // unless the base code changes it.
            State = SensitivityAdjustmentState.Adjusting;

            await base.Execute(cancellationToken);
        }

    }
}
