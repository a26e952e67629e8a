/*
 * Runs the internal service sensitivity adjustment as an activity, and initialization fails unless
 * the core is connected. RunAsync switches the balance to service mode, reads the number of
 * built-in weights into NumberOfInternalWeights, and then runs the base adjustment. The mode
 * switch and the weight count are virtual steps that derived activities can override.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.InternalService;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Utility;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService
{
	public class InternalServiceSensitivityAdjustmentActivity : SensitivityAdjustmentActivityBase
	{
		private readonly IBuiltInWeights _builtInWeights;
		private readonly ICore _core;

		/// <summary>
		/// Stays zero until RunAsync has read it. The view model uses it to decide which
		/// internal-weight visibility flag is true.
		/// </summary>
		public int NumberOfInternalWeights { get; private set; }

		public override string Name
		{
			get { return Text.InternalServiceSensitivityAdjustmentTitle; }
		}

		public InternalServiceSensitivityAdjustmentActivity(IBalance balance, IBalanceModeManager balanceModeManager, InternalServiceSensitivityAdjustment serviceSensitivityAdjustment, IRecordService recordService, IBuiltInWeights builtInWeights, ICore core)
			: base(balance, serviceSensitivityAdjustment, balanceModeManager, recordService)
		{
			if (builtInWeights == null) throw new ArgumentNullException("builtInWeights");
			if (core == null) throw new ArgumentNullException("core");

			_builtInWeights = builtInWeights;
			_core = core;
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			// Checked before base initialization, so a disconnected core throws
			// ConnectionRequiredException without running any base setup.
			if (_core.CoreState != PRIRONOR.Lars3.CoreState.Connected) throw new ConnectionRequiredException();
			await base.OnInitializeAsync(cancellationToken);
		}

		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			State = SensitivityAdjustmentState.Running;
			try
			{
				await SwitchBalanceMode(cancellationToken);
			}
			catch (Exception e)
			{
				// Only a failed mode switch is caught here. Cancellation is rethrown without an
				// ErrorState, and other failures set FailedToSwitchBalanceMode. Errors from
				// reading the weights or from the base run propagate untouched.
				State = SensitivityAdjustmentState.Initial;

				if (!(e is OperationCanceledException))
					ErrorState = ErrorState.FailedToSwitchBalanceMode;

				throw;
			}
			await GetNumberOfBuiltInWeights(cancellationToken);
			await base.RunAsync(cancellationToken);
		}

		protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
		{
			await ((IBalanceModeManager)BalanceModeManager).EnsureModeAsync(_core, BalanceMode.Service, state => State = state == BalanceModeManagerState.SwitchingToDefaultMode ? SensitivityAdjustmentState.SwitchingIn : SensitivityAdjustmentState.SwitchingOut, cancellationToken);
		}

		protected virtual async Task GetNumberOfBuiltInWeights(CancellationToken cancellationToken)
		{
			NumberOfInternalWeights = await _builtInWeights.GetNumberOfWeights(cancellationToken);
		}
	}
}
