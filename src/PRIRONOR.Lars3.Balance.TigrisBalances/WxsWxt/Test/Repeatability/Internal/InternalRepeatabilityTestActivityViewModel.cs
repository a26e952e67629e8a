/*
 * Adds nothing to the base view model except requiring this family's own internal repeatability
 * activity type in its constructor.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Repeatability.Internal
{
    public class InternalRepeatabilityTestActivityViewModel :
        TigrisBalances.Test.Repeatability.Internal.InternalRepeatabilityTestActivityViewModel
    {
        public InternalRepeatabilityTestActivityViewModel(InternalRepeatabilityTestActivity activity,
            IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
