using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalUser
{
	// ReSharper disable once InconsistentNaming
    public class ExternalUserSensitivityAdjustmentActivityViewModel :
        PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivityViewModel
	{
		/// <summary>
		/// Adds nothing to the base; it binds the base view model to this balance family's
		/// activity.
		/// </summary>
		public ExternalUserSensitivityAdjustmentActivityViewModel(ExternalUserSensitivityAdjustmentActivity activity,
                                                                  IEventNotifier                            eventNotifier,
                                                                  IMediaManager                             mediaManager)
			: base(activity, eventNotifier, mediaManager)
		{

        }
	}
}
