using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.Adjustment.FactoryZero
{
    /// <summary>
    /// View model of the factory zero adjustment: Proceed starts it and, once it waits at
    /// ReadyToFinish, finishes it; Reset and Repeat go back to the start.
    /// </summary>
    public class FactoryZeroAdjustmentActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly FactoryZeroAdjustmentActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public FactoryZeroAdjustmentActivityViewModel(FactoryZeroAdjustmentActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
            _eventNotifier = eventNotifier ?? throw new ArgumentNullException(nameof(eventNotifier));

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(() => _activity.Reset(), () => _activity.State == FactoryZeroAdjustmentState.AdjustmentProceeding);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == FactoryZeroAdjustmentState.ReadyToFinish);
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public string Name => _activity.Name;

        public FactoryZeroAdjustmentState State => _activity.State;

        public ErrorState ErrorState => _activity.ErrorState;

        public ExecutorResult Result => _activity.Result;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public bool CanProceed()
        {
            return _activity.State == FactoryZeroAdjustmentState.Activated || _activity.State == FactoryZeroAdjustmentState.ReadyToFinish;
        }

        private async void Proceed()
        {
            try
            {
                if (_activity.State == FactoryZeroAdjustmentState.ReadyToFinish)
                {
                    _activity.Finish();
                    return;
                }

                await _activity.StartAsync();
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            ProceedCommand.RaiseCanExecuteChanged();
            ResetCommand.RaiseCanExecuteChanged();
            RepeatCommand.RaiseCanExecuteChanged();
        }
    }
}
