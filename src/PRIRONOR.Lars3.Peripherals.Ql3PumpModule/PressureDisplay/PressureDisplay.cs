/*
 * Polls a pressure reading from the pump over a SICS client while started and exposes it, with an
 * online/offline state, as bindable properties. Start sets the tool state to started and launches
 * PollPressure, which loops every 100 ms: it arms a one-shot timer, awaits GetActPressure, then
 * disarms the timer. If a read takes longer than OfflineTimeout, the timer callback posts an
 * offline reset onto the synchronization context captured in the constructor. Any exception in the
 * loop does the same reset directly and backs off for OfflineTimeout. Stop cancels the token
 * source, which ends the loop, and the loop then disposes that source.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Sics;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule.PressureDisplay {
    public class PressureDisplay : ObservableObject, ITool {
        public string DisplayName => Text.DisplayTitle;

        public string CurrentPressure {
            get => _currentPressure;
            private set {
                // Equal values return early so bindings hear only real changes; null means no
                // reading is shown.
                if (value == _currentPressure)
                    return;

                _currentPressure = value;
                RaisePropertyChanged(nameof(CurrentPressure));
            }
        }

        public InclinationState CurrentInclinationState {
            get => _currentInclinationState;
            set {
                _currentInclinationState = value;
                RaisePropertyChanged(nameof(CurrentInclinationState));
            }
        }

        public ToolState ToolState {
            get => _toolState;
            private set {
                if (value == _toolState)
                    return;

                _toolState = value;
                RaisePropertyChanged(nameof(ToolState));
            }
        }

        public PressureDisplayState State {
            get => _state;
            set {
                if (value != _state) {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// Milliseconds, used both as the timer due time for a slow read and as the back-off after
        /// a failed iteration.
        /// </summary>
        private const int OfflineTimeout = 1000;
        private readonly ISicsClient _sicsClient;
        /// <summary>
        /// Captured at construction so the timer callback, which runs on a thread-pool thread,
        /// applies its changes on the creating thread; with no context the callback does nothing.
        /// </summary>
        private readonly SynchronizationContext _context;
        private readonly Timer _timer;
        private volatile ToolState _toolState = ToolState.Stopped;
        private CancellationTokenSource _cancellationTokenSource;
        private PressureDisplayState _state = PressureDisplayState.Offline;
        private string _currentPressure;
        private InclinationState _currentInclinationState;

        public PressureDisplay(ISicsClient sicsClient) {
            _context = SynchronizationContext.Current;
            _sicsClient = sicsClient;
            _timer = new Timer(TimerCallback);
        }

        private void TimerCallback(object state) {
            _context?.Post(o => {
                // Communication has timed out -> present failure (grey icon)
                State = PressureDisplayState.Offline;
                CurrentPressure = null;
                CurrentInclinationState = InclinationState.Offline;
            }, null);
        }

        /// <summary>
        /// Returns a completed task at once while the polling loop keeps running; polling ends only
        /// through Stop, which cancels the source created here.
        /// </summary>
        public Task Start(CancellationToken cancellationToken) {
            ToolState = ToolState.Started;
            _cancellationTokenSource = new CancellationTokenSource();
            PollPressure();

            return Task.FromResult(0);
        }

        public void Stop() {
            // Cancelling makes the pending 100 ms delay throw, so the loop's catch clears the
            // reading, disposes the source and returns.
            _cancellationTokenSource.Cancel();
            ToolState = ToolState.Stopped;
        }

        private async Task PollPressure() {
            while (ToolState == ToolState.Started) {
                try {
                    // Both states lead to a read: the first success turns Offline into
                    // DisplayingPressure, and a failure turns it back to Offline.
                    if (State == PressureDisplayState.DisplayingPressure || State == PressureDisplayState.Offline) {
                        // start timer -> triggers when polling takes more than OfflineTimeout ms -> display as offline
                        _timer.Change(OfflineTimeout, Timeout.Infinite);
                        // If this await outlasts 1000 ms, the timer has already shown offline;
                        // disarming it and setting DisplayingPressure afterwards restores the
                        // online display.
                        CurrentPressure = await GetActPressure();
                        _timer.Change(Timeout.Infinite, Timeout.Infinite);
                        State = PressureDisplayState.DisplayingPressure;
                    }
                    else {
                        CurrentPressure = null;
                        CurrentInclinationState = InclinationState.Offline;
                    }

                    // wait for 0,1 seconds
                    await Task.Delay(100, _cancellationTokenSource.Token);
                }
                catch (Exception) {
                    CurrentPressure = null;
                    CurrentInclinationState = InclinationState.Offline;
                    State = PressureDisplayState.Offline;
                    if (_cancellationTokenSource.IsCancellationRequested) {
                        _cancellationTokenSource.Dispose();
                        return;
                    }

                    await Task.Delay(OfflineTimeout);
                }
            }
        }

        public async Task<string> GetActPressure() {
            decimal pressure = 0.0m;

            try {
                // The callback must see exactly three response fields, otherwise
                // ResponseParsingException reaches the poll loop.
                await new ListReadCommand(_sicsClient,
                                          data => {
                                              if (data.Count != 3)
                                                  throw new ResponseParsingException();

                                              // Parsed with invariant culture; if the third field
                                              // doesn't parse, TryParse sets pressure to 0 and "0"
                                              // is returned.
                                              Decimal.TryParse(data[2],
                                                               NumberStyles.Any,
                                                               CultureInfo.InvariantCulture,
                                                               out pressure);
                                          }, 
                                          "XM0047",
                                          null).AddArgument(0).ExecuteAsync(_cancellationTokenSource.Token, true, false);

                // For example, a field "12.5" is returned as "12,5" under a culture with a comma
                // decimal separator.
                return pressure.ToString(CultureInfo.CurrentCulture);
            }
            catch (Exception) {
                // Any read failure, including the parse error, reaches the poll loop, which shows
                // the pump offline and backs off.
                throw;
            }
        }


        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the timer is released here; the token source is disposed by the polling loop on
        /// cancellation.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                _timer.Dispose();
            }
        }
    }
}
