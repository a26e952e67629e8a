/*
 * Drives a live weight display. Once started, a background loop reads the current weight about
 * every 100 ms and exposes it, together with the tool state and a display state, through
 * property-change notifications. A one-shot timer is armed around each read; if the read has not
 * finished within a second, the timer posts Offline and clears the weight on the context captured
 * at construction. Tare and zero run only from Idle and change the state while they run, which
 * makes the loop skip reads until they finish. Stop cancels the shared token source, which ends
 * the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.OemBalances.Balance;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay
{
    public class BalanceDisplay : ObservableObject, ITool, IDisposable
    {
        /// <summary>
        /// Milliseconds one read may take before the watchdog marks the display Offline; also the
        /// pause after a failed read.
        /// </summary>
        private const int OfflineTimeout = 1000;
        private readonly IBalance _balance;
        private readonly IWeightProvider _weightProvider;
        /// <summary>
        /// The context that was current at construction. It is null if there was none, in which
        /// case the timer callback changes nothing.
        /// </summary>
        private readonly SynchronizationContext _context;
        /// <summary>
        /// One-shot watchdog, created without a due time and armed only around each weight read.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// Read by the poll loop on whatever thread its awaits resume on, and written by Start and
        /// Stop.
        /// </summary>
        private volatile ToolState _toolState = ToolState.Stopped;

        private CancellationTokenSource _cancellationTokenSource;
        private IWeightSample _currentWeight;
        private BalanceDisplayState _state = BalanceDisplayState.Offline;
        private InclinationState _currentInclinationState;

        public string DisplayName
        {
            get { return Properties.Text.DisplayTitle; }
        }

        /// <summary>
        /// The comparison is by reference, so a new sample object raises PropertyChanged even if it
        /// holds the same values.
        /// </summary>
        public IWeightSample CurrentWeight
        {
            get { return _currentWeight; }
            private set
            {
                if (value == _currentWeight)
                    return;

                _currentWeight = value;
                RaisePropertyChanged();
            }
        }

        public InclinationState CurrentInclinationState
        {
            get { return _currentInclinationState; }
            // Unlike the other setters, this one raises PropertyChanged on every assignment, even
            // when the value is unchanged.
            set
            {
                _currentInclinationState = value;
                RaisePropertyChanged();
            }
        }

        public ToolState ToolState
        {
            get { return _toolState; }
            private set
            {
                if (value == _toolState) return;

                _toolState = value;
                RaisePropertyChanged();
            }
        }

        public BalanceDisplayState State
        {
            get { return _state; }
            set
            {
                if (value == _state) return;

                _state = value;
                RaisePropertyChanged();
            }
        }

        public BalanceDisplay(IBalance balance, IWeightProvider weightProvider)
        {
            if (balance == null)
                throw new ArgumentNullException("balance");
            if (weightProvider == null)
                throw new ArgumentNullException("weightProvider");

            _balance = balance;
            _weightProvider = weightProvider;

            _context = SynchronizationContext.Current;

            _timer = new Timer(TimerCallback);
        }

        /// <summary>
        /// Runs on a timer thread when a read exceeds OfflineTimeout; the updates are posted to the
        /// captured context so listeners receive them there.
        /// </summary>
        private void TimerCallback(object state)
        {
            _context?.Post(o =>
            {
                State = BalanceDisplayState.Offline;
                CurrentWeight = null;
                CurrentInclinationState = InclinationState.Normal;
            }, null);
        }

        /// <summary>
        /// Ignores its token, creates a fresh token source and starts the poll loop without
        /// awaiting it, then returns an already completed task; errors inside the loop are handled
        /// by the loop itself.
        /// </summary>
        public Task Start(CancellationToken cancellationToken)
        {
            ToolState = ToolState.Started;
            _cancellationTokenSource = new CancellationTokenSource();
            PollWeight();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Cancelling interrupts a pending read or delay, and setting Stopped also ends the loop at
        /// its next check.
        /// </summary>
        public void Stop()
        {
            _cancellationTokenSource.Cancel();
            ToolState = ToolState.Stopped;
        }

        /// <summary>
        /// Reads only in the Idle or Offline states; while taring or zeroing, it clears the weight
        /// instead. Code after ConfigureAwait(false) may resume on a pool thread, so property
        /// changes from this loop can be raised away from the captured context. Any exception marks
        /// the display Offline.
        /// </summary>
        private async Task PollWeight()
        {
            while (ToolState == ToolState.Started)
            {
                try
                {
                    if (State == BalanceDisplayState.Idle || State == BalanceDisplayState.Offline)
                    {
                        // Arms the watchdog just before the read. If the read is still pending
                        // after OfflineTimeout, the callback posts Offline while the loop keeps
                        // waiting.
                        _timer.Change(OfflineTimeout, Timeout.Infinite);
                        CurrentWeight =
                            await
                                _weightProvider.GetCurrentSiWeight(_cancellationTokenSource.Token, -1, "S", "I4")
                                    .ConfigureAwait(false);
                        // The timer is disarmed only after a successful read; after an exception
                        // it can still fire and post Offline, which matches what the catch block
                        // sets.
                        _timer.Change(Timeout.Infinite, Timeout.Infinite);

                        // Once a read succeeds the state returns to Idle, so the next loop
                        // reads again and tare/zero remain available.
                        State = BalanceDisplayState.Idle;
                    }
                    else
                    {
                        CurrentWeight = null;
                        CurrentInclinationState = InclinationState.Normal;
                    }

                    await Task.Delay(100, _cancellationTokenSource.Token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    CurrentWeight = null;
                    CurrentInclinationState = InclinationState.Normal;
                    State = BalanceDisplayState.Offline;

                    // Cancellation from Stop reaches this block as an exception; the source is
                    // disposed and the loop exits. Any other error waits OfflineTimeout, which the
                    // token cannot cut short, and then retries.
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Dispose();
                        return;
                    }

                    await Task.Delay(OfflineTimeout).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the state is Idle. Setting Taring first makes the poll loop skip
        /// reads and clear the weight. The finally block restores Idle even when the tare fails,
        /// and the exception still reaches the caller.
        /// </summary>
        public async Task TareAsync()
        {
            if (State == BalanceDisplayState.Idle)
            {
                State = BalanceDisplayState.Taring;
                try
                {
                    await _balance.TareAsync(_cancellationTokenSource.Token);
                }
                finally
                {
                    State = BalanceDisplayState.Idle;
                }
            }
        }

        /// <summary>
        /// Same guard and state handling as TareAsync, with the state set to Zeroing while the zero
        /// command runs.
        /// </summary>
        public async Task ZeroAsync()
        {
            if (State == BalanceDisplayState.Idle)
            {
                State = BalanceDisplayState.Zeroing;
                try
                {
                    await _balance.ZeroAsync(_cancellationTokenSource.Token);
                }
                finally
                {
                    State = BalanceDisplayState.Idle;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the watchdog timer is released here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
        }
    }
}
