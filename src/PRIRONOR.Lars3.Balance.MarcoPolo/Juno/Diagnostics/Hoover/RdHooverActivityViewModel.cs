using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover
{
    /// <summary>
    /// View model of the Hoover recording: the settings are edited, Start records the balance's
    /// signal and shows the progress; once the recording is finished, Reset ends the run so that
    /// another can be started.
    /// </summary>
    public class RdHooverActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly RdHooverActivity _activity;
        private bool _running;

        public RdHooverActivityViewModel(RdHooverActivity activity)
        {
            _activity = activity;
            StartCommand = new DelegateCommand(Start, () => !_running);
            ResetCommand = new DelegateCommand(() => _activity.Reset(), () => _running && _activity.State == HooverActivityState.Finished);
            _activity.PropertyChanged += (sender, e) =>
            {
                RaisePropertyChanged(e.PropertyName);
                ResetCommand.RaiseCanExecuteChanged();
            };
        }

        public DelegateCommand StartCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public string Name => _activity.Name;

        public HooverActivityState State => _activity.State;

        public IHooverSettings Settings => _activity.Settings;

        public int ProgressPercent => _activity.ProgressPercent;

        public TimeSpan TimeLeft => _activity.TimeLeft;

        public ObservableCollection<HooverLog> HooverLogs => _activity.HooverLogs;

        private async void Start()
        {
            _running = true;
            StartCommand.RaiseCanExecuteChanged();
            try
            {
                await _activity.StartAsync();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
            finally
            {
                _running = false;
                StartCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
