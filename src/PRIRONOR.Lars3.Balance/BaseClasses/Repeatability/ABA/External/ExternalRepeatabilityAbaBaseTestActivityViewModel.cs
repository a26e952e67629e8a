
/*
 * Base view model for the external ABA repeatability test. It passes the activity, event notifier
 * and media manager to its base and reports StartTimerConfigVisible as true.
 */
namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External
{
    public abstract class ExternalRepeatabilityAbaBaseTestActivityViewModel : RepeatabilityAbaBaseTestActivityViewModel
    {
        public ExternalRepeatabilityAbaBaseTestActivityViewModel(ExternalRepeatabilityAbaBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {

        }

        public virtual bool StartTimerConfigVisible
        {
            get { return true; }
        }
    }
}
