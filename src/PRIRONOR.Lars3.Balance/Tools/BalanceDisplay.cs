using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Tools
{
    /// <summary>
    /// Tool that shows the current weight of the balance while an activity runs (e.g. while the
    /// internal weight test moves the built-in weights): it reads the weight about every 100 ms
    /// until it is stopped; while the balance does not answer the weight is empty.
    /// </summary>
    public class BalanceDisplay : ObservableObject, ITool
    {
        private const int PollInterval = 100;
        private const int RetryInterval = 1000;

        private readonly IWeightProvider _weightProvider;
        private CancellationTokenSource _cancellationTokenSource;
        private IWeightSample _currentWeight;
        private ToolState _toolState = ToolState.Stopped;

        public BalanceDisplay(IWeightProvider weightProvider)
        {
            if (weightProvider == null)
            {
                throw new ArgumentNullException(nameof(weightProvider));
            }

            _weightProvider = weightProvider;
        }

        public string DisplayName => Text.DisplayTitle;

        /// <summary>
        /// The last weight read; null while the balance does not answer.
        /// </summary>
        public IWeightSample CurrentWeight
        {
            get { return _currentWeight; }
            private set
            {
                _currentWeight = value;
                RaisePropertyChanged(nameof(CurrentWeight));
            }
        }

        public ToolState ToolState
        {
            get { return _toolState; }
            private set
            {
                if (value == _toolState)
                {
                    return;
                }

                _toolState = value;
                RaisePropertyChanged(nameof(ToolState));
            }
        }

        /// <summary>
        /// Starts reading; the reading runs on until Stop.
        /// </summary>
        public Task Start(CancellationToken cancellationToken)
        {
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            ToolState = ToolState.Started;
            var token = _cancellationTokenSource.Token;
            Task.Run(() => PollWeight(token));
            return Task.FromResult(0);
        }

        public void Stop()
        {
            _cancellationTokenSource?.Cancel();
            CurrentWeight = null;
            ToolState = ToolState.Stopped;
        }

        private async Task PollWeight(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    CurrentWeight = await _weightProvider.GetCurrentWeight(cancellationToken).ConfigureAwait(false);
                    await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    CurrentWeight = null;
                    try
                    {
                        await Task.Delay(RetryInterval, cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }
        }
    }
}
