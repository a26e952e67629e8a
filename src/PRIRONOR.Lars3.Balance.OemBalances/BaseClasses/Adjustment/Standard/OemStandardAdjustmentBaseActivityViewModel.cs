using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.BaseClasses.Standard;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard
{
    /// <summary>
    /// Base of the OEM standard adjustment view models: the settings, and the Proceed (start,
    /// finish), Reset and Repeat commands.
    /// </summary>
    public abstract class OemStandardAdjustmentBaseActivityViewModel : ObservableObject, IViewModel
    {
        protected static readonly ILogger Logger = new Logger();

        protected readonly StandardAdjustmentBaseActivity _activity;

        protected OemStandardAdjustmentBaseActivityViewModel(StandardAdjustmentBaseActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));

            _activity = activity;
            EventNotifier = eventNotifier;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(() => _activity.Reset(), () => _activity.State != StandardAdjustmentState.AwaitingSettingsConfirmation);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == StandardAdjustmentState.ReadyToFinish);
            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        protected IEventNotifier EventNotifier { get; }

        public string Name => _activity.Name;

        public StandardAdjustmentState State => _activity.State;

        public ExecutorResult Result => _activity.Result;

        public Weight ReferenceWeight => _activity.StandardSettings.ReferenceWeight;

        public Weight ConventionalWeight => _activity.ConventionalWeight;

        public Unit ReferenceWeightUnit => _activity.StandardSettings.MeasurementUnit;

        /// <summary>Whether the user may change the reference weight.</summary>
        public virtual bool CanChangeReferenceWeight => false;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public virtual bool CanProceed()
        {
            return _activity.State == StandardAdjustmentState.AwaitingSettingsConfirmation || _activity.State == StandardAdjustmentState.ReadyToFinish;
        }

        /// <summary>
        /// Starts the adjustment, or finishes it once it is ready.
        /// </summary>
        protected virtual async void Proceed()
        {
            try
            {
                if (_activity.State == StandardAdjustmentState.ReadyToFinish)
                {
                    _activity.Finish();
                }
                else if (_activity.State == StandardAdjustmentState.AwaitingSettingsConfirmation)
                {
                    await _activity.StartAsync();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                EventNotifier?.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(StandardAdjustmentBaseActivity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RepeatCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(State));
            }
            else if (e.PropertyName == nameof(StandardAdjustmentBaseActivity.ConventionalWeight))
            {
                RaisePropertyChanged(nameof(ConventionalWeight));
            }
        }
    }
}
