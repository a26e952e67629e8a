using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
	/// <summary>A base workflow activity to handle a sensitivity adjustment.</summary>
	public abstract class ExternalServiceSensitivityBaseAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
	{
		/// <summary>Gets the logger.</summary>
		/// <value>The logger.</value>
		private static readonly ILogger Logger = new Logger();

		/// <summary>Gets the name of this activity.</summary>
		/// <value>The name of this activity.</value>
		/// <inheritdoc />
		public override string Name => Text.ExternalServiceSensitivityAdjustment;

		/// <inheritdoc />
		public override bool UsingConventional => true;

		/// <summary>Initializes a new instance of the <see cref="ExternalServiceSensitivityBaseAdjustmentActivity"/> class.</summary>
		/// <param name="balance">Initialization parameter. The balance.</param>
		/// <param name="adjustment">Initialization parameter. The adjustment.</param>
		/// <param name="balanceModeManager">Initialization parameter. The balance mode manager.</param>
		/// <param name="testSpecificationProvider">Initialization parameter. The test specification provider.</param>
		/// <param name="recordService">Initialization parameter. The record service.</param>
		/// <param name="core">Initialization parameter. The core.</param>
		public ExternalServiceSensitivityBaseAdjustmentActivity(IBalance balance, IOemExternalServiceSensitivityAdjustment adjustment, IBalanceModeManager balanceModeManager, ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core) :
			base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
		{
			_testSpecificationProvider = testSpecificationProvider as SELDEVEX.Specification.ITestSpecificationProvider;
		}

		/// <summary>The OEM specification provider (null for a provider of another kind).</summary>
		protected readonly SELDEVEX.Specification.ITestSpecificationProvider _testSpecificationProvider;

		/// <summary>The settings the derived activity creates in its Settings.</summary>
		protected PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings _settings;

		/// <summary>
		/// Lets a derived activity put its own specification into the settings after the base
		/// initialization; the settings are then reset to its defaults.
		/// </summary>
		protected virtual Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
		{
			return Task.FromResult(0);
		}

		/// <summary>Called when inintializing the activity asynchronously.</summary>
		/// <param name="cancellationToken">A token for observing cancel requests.</param>
		/// <returns>A task that represents the asynchronous Initialize operation.</returns>
		/// <inheritdoc />
		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			// The base initialization runs first, so Settings and Balance are ready before the
			// definition unit is read from the balance.
			await base.OnInitializeAsync(cancellationToken);
			await OnInitializeSpecificationAsync(cancellationToken);
			Settings.ResetToDefaults();

			try
			{
				// Get definition unit from balance.
				Settings.SetDefinitionUnit(await Balance.GetDefinitionUnitAsync(cancellationToken));
			}
			catch
			{
				// Any failure to read the unit, cancellation included, falls back to kilograms, so
				// initialization always leaves a definition unit set.
				Settings.SetDefinitionUnit(Weighing.Unit.Kilogram);
			}

			// A failure to pass the unit on to the adjustment is only logged and does not stop
			// initialization.
			try
			{
				((ExternalServiceSensitivityBaseAdjustment)Adjustment).DefinitionUnit = Settings.DefinitionUnit;
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
			}
		}

		/// <summary>When being overriden in derived classes this executes the activity.</summary>
		/// <param name="cancellationToken">A token for observing cancel requests.</param>
		/// <inheritdoc />
		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			// Set the routine state to will enter mode first.
			State = SensitivityAdjustmentState.WillEnterMode;

			// The callback maps the mode manager's result onto this routine's state, so the view
			// can show HasEnteredMode or FailedToEnterMode while the mode changes.
			try
			{
				// Handle balance mode entering.
				await BalanceModeManager.EnsureModeAsync(BalanceMode.Service, state => State = state == BalanceModeManagerState.Succeeded ? SensitivityAdjustmentState.HasEnteredMode : SensitivityAdjustmentState.EnsuringBalanceModeFailed, cancellationToken);
			}
			catch (Exception exception)
			{
				// Set state to idle when balance cannot enter service mode.
				State = SensitivityAdjustmentState.Idle;

				// Indicate that the error is not caused by user canceling
				if (!(exception is OperationCanceledException))
				{
					// A user cancel leaves ErrorState as it was, so only real mode failures are
					// reported as the balance not entering service mode.
					ErrorState = ErrorState.BalanceCouldNotBePutInMode;
				}

				// Rethrowing stops the run here, so the conventional adjustment never starts
				// unless the balance is in service mode.
				throw;
			}

			// Run the conventional adjustment
			await base.RunAsync(cancellationToken);
		}
	}
}
