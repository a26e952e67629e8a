/*
 * View model for the eccentricity adjustment activity that adds nothing to its base and passes the
 * activity, event notifier and media manager straight to it.
 */
using Prism.Events;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity
{
	using Prism.Events;
	using BaseClasses.Eccentricity.Adjustment;

	public class EccentricityAdjustmentActivityViewModel : EccentricityAdjustmentBaseActivityViewModel
	{
		public EccentricityAdjustmentActivityViewModel(EccentricityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
			: base (activity, eventNotifier, mediaManager)
		{
		}
	}
}
