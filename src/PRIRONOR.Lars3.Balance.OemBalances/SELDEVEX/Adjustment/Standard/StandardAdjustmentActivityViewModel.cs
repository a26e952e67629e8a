/*
 * Exposes to the sensitivity adjustment view whether the reference weight may be edited, by
 * forwarding to the underlying activity.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard
{
    public class StandardAdjustmentActivityViewModel : OemStandardAdjustmentBaseActivityViewModel
    {
        /// <summary>
        /// The constructor accepts any StandardAdjustmentBaseActivity, but reading this property
        /// requires a StandardAdjustmentActivity or the cast throws.
        /// </summary>
        public override bool CanChangeReferenceWeight => ((StandardAdjustmentActivity)_activity).CanChangeReferenceWeight;

        public StandardAdjustmentActivityViewModel(StandardAdjustmentBaseActivity activity, IEventNotifier eventNotifier)
            : base(activity, eventNotifier)
        { }
    }
}
