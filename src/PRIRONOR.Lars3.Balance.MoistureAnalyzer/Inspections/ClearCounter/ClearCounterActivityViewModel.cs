using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter
{
    /// <summary>
    /// View model of the analyzer's clear counter: the counters to clear are marked, Proceed
    /// clears them (again after an error) and then finishes.
    /// </summary>
    public class ClearCounterActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ClearCounterActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public ClearCounterActivityViewModel(ClearCounterActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity;
            _eventNotifier = eventNotifier;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            _activity.PropertyChanged += (sender, e) =>
            {
                RaisePropertyChanged(e.PropertyName);
                if (e.PropertyName == nameof(ClearCounterActivity.Counters))
                    WatchCounters();
                ProceedCommand.RaiseCanExecuteChanged();
            };
            WatchCounters();
        }

        /// <summary>
        /// The counters are read when the activity opens; marking one changes what Proceed may do.
        /// </summary>
        private void WatchCounters()
        {
            foreach (Counter counter in Counters ?? Enumerable.Empty<Counter>())
            {
                counter.PropertyChanged += (sender, e) => ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public string Name => _activity.Name;

        public ClearCounterState State => _activity.State;

        public IEnumerable<Counter> Counters => _activity.Counters;

        /// <summary>
        /// In Ready or Error at least one counter must be marked; in ReadyToFinish Proceed finishes.
        /// </summary>
        private bool CanProceed()
        {
            return (_activity.State == ClearCounterState.Ready || _activity.State == ClearCounterState.Error) && Counters.Any(counter => counter.Clear)
                || _activity.State == ClearCounterState.ReadyToFinish;
        }

        private async void Proceed()
        {
            try
            {
                if (_activity.State == ClearCounterState.ReadyToFinish)
                {
                    _activity.Finish();
                    return;
                }

                await _activity.Download();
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
    }
}
