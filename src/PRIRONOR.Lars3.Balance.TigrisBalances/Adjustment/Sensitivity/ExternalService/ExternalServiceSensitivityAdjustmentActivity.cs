/*
 * Runs the external service sensitivity adjustment as an activity. RunAsync first puts the balance
 * into service mode and reports the switching progress through State. It hands over to the base
 * run only after that switch succeeds. Initialization also stores the balance's definition unit in
 * Settings, and falls back to grams if the unit cannot be read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Utility;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.ExternalService
{
	public class ExternalServiceSensitivityAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
	{
		public override string Name
		{
			get { return Text.ExternalServiceSensitivityAdjustment; }
		}

		public ExternalServiceSensitivityAdjustmentActivity(IBalance balance, ExternalServiceSensitivityAdjustment adjustment, IBalanceModeManager balanceModeManager, ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core)
			: base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
		{
		}

		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			State = SensitivityAdjustmentState.Running;

			try
			{
				// Each mode-manager progress report is mapped onto State: SwitchingToDefaultMode
				// shows as SwitchingIn, and every other report shows as SwitchingOut.
				await ((IBalanceModeManager)BalanceModeManager).EnsureModeAsync(_core, BalanceMode.Service, state => State = state == BalanceModeManagerState.SwitchingToDefaultMode ? SensitivityAdjustmentState.SwitchingIn : SensitivityAdjustmentState.SwitchingOut, cancellationToken);
			}
			catch (Exception e)
			{
				// State returns to Initial and the exception is rethrown. A cancellation leaves
				// ErrorState alone; any other failure sets FailedToSwitchBalanceMode.
				State = SensitivityAdjustmentState.Initial;

				if (!(e is OperationCanceledException))
					ErrorState = ErrorState.FailedToSwitchBalanceMode;

				throw;
			}

			// Reached only when the mode switch completed without throwing.
			await base.RunAsync(cancellationToken);
		}

		protected async override Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			await base.OnInitializeAsync(cancellationToken);

			try
			{
				var unit = await Balance.GetDefinitionUnitAsync(cancellationToken);

				Settings.SetDefinitionUnit(unit);
			}
			catch
			{
				// Any failure while reading the unit, cancellation included, is caught here.
				// Initialization then continues with grams instead of failing.
				Settings.SetDefinitionUnit(Weighing.Unit.Gram);
			}
		}
		public override bool UsingConventional
		{
			get { return true; }
		}
	}
}
