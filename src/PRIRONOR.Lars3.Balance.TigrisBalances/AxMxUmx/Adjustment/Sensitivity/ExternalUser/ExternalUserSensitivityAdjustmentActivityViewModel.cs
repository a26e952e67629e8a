/*
 * Extends the external-user adjustment view model so that in Completed the Proceed action is
 * enabled, labelled Finish, and calls the activity's Finish. All other states use the inherited
 * behavior.
 */
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalUser
{
	// ReSharper disable once InconsistentNaming
    public class ExternalUserSensitivityAdjustmentActivityViewModel :
        PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivityViewModel
	{
		public ExternalUserSensitivityAdjustmentActivityViewModel(ExternalUserSensitivityAdjustmentActivity activity,
                                                                  IEventNotifier                            eventNotifier,
                                                                  IMediaManager                             mediaManager)
			: base(activity, eventNotifier, mediaManager)
		{

        }

		/// <summary>
		/// The adjustment ends in Completed, from where Proceed finishes it (with its record).
		/// </summary>
		public override bool CanProceed()
		{
			// Completed enables Proceed even when the base check would not.
			return Activity.State == SensitivityAdjustmentState.Completed || base.CanProceed();
		}

		/// <summary>
		/// Uses the same state test as CanProceed and Proceed, so the button reads Finish in
		/// Completed.
		/// </summary>
		public override string ProceedLabel =>
			Activity.State == SensitivityAdjustmentState.Completed ? PRIRONOR.Lars3.Balance.Properties.Text.Finish : base.ProceedLabel;

		protected override void Proceed()
		{
			// Returning after Finish keeps the base Proceed from also acting on Completed.
			if (Activity.State == SensitivityAdjustmentState.Completed)
			{
				Activity.Finish();
				return;
			}

			base.Proceed();
		}
	}
}
