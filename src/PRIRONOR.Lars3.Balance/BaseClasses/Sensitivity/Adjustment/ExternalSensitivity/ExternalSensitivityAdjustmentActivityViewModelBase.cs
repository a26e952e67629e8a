using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity
{
    /// <summary>
    /// View model of the external sensitivity adjustments: the weights the user confirms, in the
    /// unit of the settings.
    /// </summary>
    public abstract class ExternalSensitivityAdjustmentActivityViewModelBase : SensitivityAdjustmentActivityViewModelBase
    {
        private readonly ExternalSensitivityAdjustmentActivityBase _externalActivity;

        protected ExternalSensitivityAdjustmentActivityViewModelBase(ExternalSensitivityAdjustmentActivityBase activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier)
        {
            _externalActivity = activity;
            MediaManager = mediaManager;
        }

        protected IMediaManager MediaManager { get; }

        public Unit DisplayUnit => _externalActivity.Settings.MeasurementUnit;

        public string ReferenceWeight => _externalActivity.Settings.ReferenceWeight?.ToString(DisplayUnit, false);

        public string ConventionalWeight => _externalActivity.Settings.ConventionalWeight?.ToString(DisplayUnit, false);
    }
}
