using System.ComponentModel;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// View model of the repeatability series: the series settings (value release, stabilization
    /// time, start delay) and the countdown of the start delay.
    /// </summary>
    public class InternalRepeatabilitySeriesBaseTestActivityViewModel : InternalRepeatabilityBaseTestActivityViewModel
    {
        private readonly InternalRepeatabilitySeriesBaseTestActivity _activity;

        public InternalRepeatabilitySeriesBaseTestActivityViewModel(InternalRepeatabilitySeriesBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;
        }

        public InternalRepeatabilitySeriesBaseSettings Settings => _activity.InternalRepeatabilitySeriesBaseTestSettings;

        public string DelayTime => _activity.DelayTimeForDisplayString;

        protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base._activity_PropertyChanged(sender, e);
            if (e.PropertyName == nameof(InternalRepeatabilitySeriesBaseTestActivity.State))
            {
                RaisePropertyChanged(nameof(DelayTime));
            }
        }
    }
}
