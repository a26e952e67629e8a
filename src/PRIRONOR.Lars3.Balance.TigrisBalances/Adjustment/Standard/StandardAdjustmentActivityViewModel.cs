/*
 * Lets this balance family use the shared standard adjustment view model under its own namespace.
 * The constructor passes the activity and event notifier straight to the identically named base
 * class.
 */
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Utility;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Standard
{
	public class StandardAdjustmentActivityViewModel : PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentActivityViewModel
	{
		public StandardAdjustmentActivityViewModel(StandardAdjustmentActivity activity, IEventNotifier eventNotifier)
			: base(activity, eventNotifier)
		{
		}
	}
}
