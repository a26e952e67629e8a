using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Test.Repeatability.Internal
{
    /// <summary>
    /// View model of the internal repeatability test of this balance family.
    /// </summary>
    public class InternalRepeatabilityTestActivityViewModel : InternalRepeatabilityBaseTestActivityViewModel
    {
        public InternalRepeatabilityTestActivityViewModel(InternalRepeatabilityTestActivity activity,
            IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
