using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalUserSensitivity
{
	/// <summary>
	/// Concrete implementation for the Sensitivity Adjustment activity
	/// on Droplet.
	/// </summary>
	public class ExternalUserSensitivityAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
	{
		/// <summary>
		/// Gets the name of the executor.
		/// </summary>
		public override string Name
		{
			// Loc done.
			get { return Text.ExternalUserSensitivityAdjustmentTitle; }
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance has unsaved data.
		/// </summary>
		public override bool HasUnsavedData
		{
			get 
			{
				// Finished here means the approved-model case, where nothing was adjusted, so no
				// unsaved data is reported even if the base says so.
				return base.HasUnsavedData && State != SensitivityAdjustmentState.Finished;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExternalUserSensitivityAdjustmentActivity" /> class.
		/// </summary>
		/// <param name="balance">The balance.</param>
		/// <param name="adjustment">The adjustment.</param>
		/// <param name="balanceModeManager">The balance mode manager.</param>
		/// <param name="testSpecificationProvider">The test specification for any pick up limits.</param>
		/// <param name="recordService">RecordService provides access to the current record.</param>
		/// <param name="core">Provides access to the core module.</param>
		public ExternalUserSensitivityAdjustmentActivity(IBalance balance, IExtUserSensitivityAdjustment adjustment, IBalanceModeManager balanceModeManager, ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core)
			: base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
		{
		}

		/// <summary>
		/// Implements the activity itself.
		/// </summary>
		/// <param name="cancellationToken">The cancellation token.</param>
		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			// Set state so UI can know we are trying to switch modes.
			State = SensitivityAdjustmentState.CheckingModel;

			// Try to switch to User mode.
			try
			{
				// The mode switch runs before the base adjustment so weighing never starts in the
				// wrong mode.
				await Adjustment.EnsureModeAsync(cancellationToken);
			}
			catch (Exception e)
			{
				// Error is set on cancellation too, but only other failures are flagged as a lost
				// interface.
				State = SensitivityAdjustmentState.Error;

				if (!(e is OperationCanceledException))
				{
					// The connection between the balance and PC was lost during the adjustment
					ErrorState = ErrorState.InterfaceDisconnected;
				}

				// Rethrown so the caller still sees the original exception after the state is
				// updated.
				throw;
			}

			// Now it is safe to run the base class RunAsync
			await base.RunAsync(cancellationToken);
		}

		/// <inheritdoc />
		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			//do Activate for base to set up references
			await base.OnActivateAsync(cancellationToken);

			// An approved model skips adjustment by setting Finished; the reference weight below
			// is still read either way.
			try
			{
				// An approved model cannot use this feature.
				if (await Balance.IsApprovedModel(cancellationToken) == true)
				{
					State = SensitivityAdjustmentState.Finished;
				}
			}
			catch (ConnectorException)
			{
				// Connector failures become ConnectionRequiredException; every other failure is
				// wrapped with the instrument busy text and the original as inner exception.
				throw new ConnectionRequiredException();
			}
			catch (Exception e)
			{
				throw new Exception(Text.InstrumentBusyInstruction, e);
			}

			try
			{
				var settings = Settings;
				// The reference weight comes from the balance and overwrites the settings value
				// before the user sees it.
				var weight = await ((IExtUserSensitivityAdjustment) Adjustment).GetAdjustmentWeightAsync(cancellationToken);
				settings.SetNewReferenceWeight(weight);
			}
			catch (ConnectorException)
			{
				throw new ConnectionRequiredException();
			}
			catch (Exception e)
			{
				throw new Exception(Text.InstrumentBusyInstruction, e);
			}
		}

		/// <summary>
		/// Stops the activity, but marks it as completed.
		/// </summary>
		public override void Finish()
		{
			// In the approved-model case the activity completes first, then moves to WrongModel
			// with no result so the view model can no longer treat it as Finished. No adjustment
			// ran, so the finish of a run (base) does not apply.
			if (State == SensitivityAdjustmentState.Finished)
			{
				// Completed is raised before the state change, so handlers still see Finished.
				RaiseCompleted();
				State = SensitivityAdjustmentState.WrongModel;
				Result = ExecutorResult.NotAvailable;
				return;
			}
			base.Finish();
		}
	}
}
