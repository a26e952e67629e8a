using System.ComponentModel;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// View model of the repeatability test with the built-in weight: Start runs the test and
    /// confirms its settings, the rest comes from the repeatability view model base; the countdown
    /// of the stabilization time is shown.
    /// </summary>
    public class InternalRepeatabilityBaseTestActivityViewModel : RepeatabilityBaseTestActivityViewModel
    {
        private readonly InternalRepeatabilityBaseTestActivity _activity;

        public InternalRepeatabilityBaseTestActivityViewModel(InternalRepeatabilityBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;
        }

        public int StabilizationTimeCounter => _activity.StabilizationTimeCounter;

        /// <summary>
        /// The settings are confirmed before the run starts, so the Repeat request that ended the
        /// run before does not end this one at once.
        /// </summary>
        protected override async void Proceed()
        {
            if (State != RepeatabilityState.Initialized && State != RepeatabilityState.AwaitingSettingsConfirmation)
            {
                base.Proceed();
                return;
            }

            await RunProceedStepAsync(() =>
            {
                _activity.ConfirmSettings();
                return _activity.StartAsync();
            });
        }

        protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base._activity_PropertyChanged(sender, e);
            if (e.PropertyName == nameof(InternalRepeatabilityBaseTestActivity.State))
            {
                RaisePropertyChanged(nameof(StabilizationTimeCounter));
            }
        }
    }
}
