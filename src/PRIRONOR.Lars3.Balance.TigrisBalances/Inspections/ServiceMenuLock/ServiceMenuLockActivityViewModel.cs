using System;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Inspections.ServiceMenuLock
{
    /// <summary>
    /// View model of the service menu lock: the lock is chosen, Finish writes it and restarts the
    /// balance.
    /// </summary>
    public class ServiceMenuLockActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ServiceMenuLockActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public ServiceMenuLockActivityViewModel(ServiceMenuLockActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity;
            _eventNotifier = eventNotifier;
            FinishCommand = new DelegateCommand(Finish, () => State == ServiceMenuLockState.Ready || State == ServiceMenuLockState.Error);
            _activity.PropertyChanged += (sender, e) =>
            {
                RaisePropertyChanged(e.PropertyName);
                FinishCommand.RaiseCanExecuteChanged();
            };
        }

        public DelegateCommand FinishCommand { get; }

        public string Name => _activity.Name;

        public ServiceMenuLockState State => _activity.State;

        public PRIRONOR.Lars3.Balance.ServiceMenuLock ServiceMenuLock
        {
            get { return _activity.ServiceMenuLock; }
            set { _activity.ServiceMenuLock = value; }
        }

        private async void Finish()
        {
            try
            {
                await _activity.Finish();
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
