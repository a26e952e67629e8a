/*
 * Switches the balance into weighing mode for the eccentricity adjustment and keeps retrying until
 * the switch succeeds. Mode-manager progress is mapped onto the activity's State, and a connector
 * failure leads to a reconnect before the next attempt.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity
{
	using System.Threading;
	using System.Threading.Tasks;
	using BaseClasses.Eccentricity;
	using Connector;

	public class EccentricityAdjustmentActivity : EccentricityAdjustmentBaseActivity
	{
		public EccentricityAdjustmentActivity(
			IRecordService recordService,
			IBalance balance,
			IBalanceModeManager balanceModeManager,
			IWeightProvider weightProvider,
			ITestSpecificationProvider testSpecificationProvider,
			ICore core,
			IEventNotifier eventNotifier)
			: base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider, core, eventNotifier)
		{
		}

		public override async Task EnsureModeAsync(CancellationToken cancellationToken)
		{
			while (true)
			{
				try
				{
					await BalanceModeManager.EnsureModeAsync(
						BalanceMode.Weighing,
						state => State = (state == BalanceModeManagerState.Ready)
							? EccentricityState.SwitchModeReady
							: EccentricityState.SwitchModeWait,
						cancellationToken);
					break;
				}
				catch (ConnectorException)
				{
					// The core is disconnected first only when it reports an error; otherwise the
					// reconnect runs directly.
					if (Core.CoreState == CoreState.Error)
					{
						await Core.DisconnectAsync(cancellationToken);
					}

					// The reconnect ignores the caller's token, so it runs even after cancellation
					// was requested, and the loop then tries the mode switch again.
					await Core.ReconnectAsync(CancellationToken.None);
				}
			}
		}
	}
}
