using PRIRONOR.Lars3.Balance.BaseClasses;

namespace PRIRONOR.Lars3.Balance.Workflow.Configuration
{
    /// <summary>
    /// View model of the load data dashboard.
    /// </summary>
    public class LoadDataActivityViewModel : TestBaseActivityViewModel
    {
        private readonly LoadDataActivity _activity;

        public LoadDataActivityViewModel(LoadDataActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _activity = activity;
        }

        public LoadDataState State
        {
            get { return _activity.State; }
        }
    }
}
