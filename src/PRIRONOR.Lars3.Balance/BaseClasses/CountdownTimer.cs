using System;
using System.Threading;

namespace PRIRONOR.Lars3.Balance.BaseClasses
{
    /// <summary>
    /// Counts down from a start value, one step per interval. Counter changes are reported, and
    /// IsFinished is reported once when the count reaches zero by itself.
    /// </summary>
    public class CountdownTimer : ObservableObject
    {
        private readonly object _lock = new object();
        private Timer _timer;
        private int _counter;
        private int _intervalMilliseconds = 1000;
        private bool _isFinished;

        public int Counter
        {
            get { return _counter; }
            private set
            {
                if (value != _counter)
                {
                    _counter = value;
                    RaisePropertyChanged(nameof(Counter));
                }
            }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            private set
            {
                if (value != _isFinished)
                {
                    _isFinished = value;
                    RaisePropertyChanged(nameof(IsFinished));
                }
            }
        }

        /// <summary>
        /// Sets the count and starts counting it down every intervalMilliseconds.
        /// </summary>
        public void Initialize(int count, int intervalMilliseconds)
        {
            lock (_lock)
            {
                StopTimer();
                _intervalMilliseconds = intervalMilliseconds > 0 ? intervalMilliseconds : 1000;
                _isFinished = false;
                Counter = Math.Max(0, count);
                StartTimer();
            }
        }

        /// <summary>
        /// Goes on counting down from the current count; a running countdown goes on undisturbed.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    StartTimer();
                }
            }
        }

        /// <summary>
        /// Holds the count where it is.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                StopTimer();
            }
        }

        /// <summary>
        /// Stops counting and sets the count to zero without reporting IsFinished.
        /// </summary>
        public void End()
        {
            lock (_lock)
            {
                StopTimer();
                Counter = 0;
            }
        }

        /// <summary>
        /// Stops counting and frees the timer.
        /// </summary>
        public void Cleanup()
        {
            lock (_lock)
            {
                StopTimer();
            }
        }

        private void StartTimer()
        {
            if (_counter <= 0)
            {
                return;
            }

            _timer = new Timer(Tick, null, _intervalMilliseconds, _intervalMilliseconds);
        }

        private void StopTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Tick(object state)
        {
            bool finished;
            lock (_lock)
            {
                if (_timer == null)
                {
                    return;
                }

                Counter = _counter - 1;
                finished = _counter <= 0;
                if (finished)
                {
                    StopTimer();
                }
            }

            if (finished)
            {
                IsFinished = true;
            }
        }
    }
}
