using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalServiceSensitivity
{
  /// <summary>
  /// An activity for Droplet balance to execute the external sensitivity adjustment.
  /// </summary>
  public class ExternalServiceSensitivityDropletAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
  {
		/// <summary>
		/// Public Property for the name of this workflow activity.
		/// </summary>
		public override string Name
		{
			// Loc done.
			get { return Text.ExternalServiceSensitivityAdjustment; }
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalServiceSensitivityDropletAdjustmentActivity" /> class.
    /// </summary>
    /// <param name="balance">A balance interface instance.</param>
    /// <param name="adjustment">The adjustment.</param>
    /// <param name="balanceModeManager">The balance mode manager.</param>
    /// <param name="testSpecificationProvider">The test specification for any pick up limits.</param>
    /// <param name="recordService">RecordService provides access to the current record.</param>
    /// <param name="core">Provides access to the core module.</param>
    public ExternalServiceSensitivityDropletAdjustmentActivity(IBalance balance, IExtServiceSensitivityAdjustment adjustment, IBalanceModeManager balanceModeManager, ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core)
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
      try
      {
        // Only a Finished mode switch maps to Preparing; every intermediate mode-manager state
        // shows as SwitchingMode.
        await BalanceModeManager.EnsureModeAsync(BalanceMode.ExpertUser,((state) => { State = state == BalanceModeManagerState.Finished ? SensitivityAdjustmentState.Preparing : SensitivityAdjustmentState.SwitchingMode; }), cancellationToken );
      }
      catch (Exception e)
      {
        // Error is set on cancellation too; the interface is flagged as disconnected only for
        // other failures.
        State = SensitivityAdjustmentState.Error;
        if (!(e is OperationCanceledException))
        {
            // The connection between the balance and PC got lost during service login.
            ErrorState = ErrorState.InterfaceDisconnected;
        }

        // Rethrown after the state change so the base run never starts after a failed switch.
        throw;
      }
      await base.RunAsync(cancellationToken);    
    }

	/// <summary>
	/// This activity always works with the conventional weight.
	/// </summary>
	public override bool UsingConventional
	{
		get { return true; }
	}
  }
}
