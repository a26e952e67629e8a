using System;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Data.SystemNumber
{
    /// <summary>
    /// View model of the system numbers: the new numbers are entered, Proceed writes them (or,
    /// after an error, returns to editing).
    /// </summary>
    public class SystemNumberActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly SystemNumberActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public SystemNumberActivityViewModel(SystemNumberActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity;
            _eventNotifier = eventNotifier;
            ProceedCommand = new DelegateCommand(Proceed, () => State == SystemNumberActivityState.EditState || State == SystemNumberActivityState.ErrorState);
            _activity.PropertyChanged += (sender, e) =>
            {
                RaisePropertyChanged(e.PropertyName == nameof(SystemNumberActivity.ActSystemNumberActivityState) ? nameof(State) : e.PropertyName);
                ProceedCommand.RaiseCanExecuteChanged();
            };
        }

        public DelegateCommand ProceedCommand { get; }

        public string Name => _activity.Name;

        public SystemNumberActivityState State => _activity.ActSystemNumberActivityState;

        public string CurrentBridgeSystemNumber => _activity.CurrentBridgeSystemNumber;

        public string CurrentSeparateElectronicSystemNumber => _activity.CurrentSeparateElectronicSystemNumber;

        public string NewBridgeSystemNumber
        {
            get { return _activity.NewBridgeSystemNumber; }
            set { _activity.NewBridgeSystemNumber = value; }
        }

        public string NewSeparateElectronicSystemNumber
        {
            get { return _activity.NewSeparateElectronicSystemNumber; }
            set { _activity.NewSeparateElectronicSystemNumber = value; }
        }

        private async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (ConnectionRequiredException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
