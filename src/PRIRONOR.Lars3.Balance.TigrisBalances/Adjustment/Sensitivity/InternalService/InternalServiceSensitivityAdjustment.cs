/*
 * Binds the internal service sensitivity adjustment to this balance family. All behavior comes
 * from InternalServiceSensitivityBaseAdjustment, which receives the SICS client, balance and mode
 * manager unchanged.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.InternalService;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService
{
	public class InternalServiceSensitivityAdjustment : InternalServiceSensitivityBaseAdjustment
	{
		public InternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
			: base(sicsClient, balance, balanceModeManager)
		{
		}
	}
}
