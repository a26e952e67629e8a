/*
 * Base implementation of an activity lifecycle with cancellation and disposal. Each async
 * lifecycle step stores the subclass's task in CurrentTask and then awaits it, and the CurrentTask
 * setter refuses a new task while the previous one is still running, so steps must run one after
 * another. All steps receive the token of one shared CancellationTokenSource. CancelAsync cancels
 * it, waits for the running task, swaps in a fresh source, then calls OnCancelAsync and raises
 * Completed. The class also offers input checks that reject null, a fixed set of characters and
 * out-of-range lengths.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Properties;


namespace PRIRONOR.Lars3.Activity
{
    public abstract class BaseActivity : ObservableObject, IActivity
    {
        //Warning: If this list of characters is changed it can still break backwards compatibility with older devices
        public readonly char[] InvalidInputCharacters = { '\\', '/', ':', '*', '?', '\'', '"', '|', '&', '<', '>' };

        /// <summary>
        /// Backing field for Result, changed only through the setter so that notifications are
        /// raised.
        /// </summary>
        private ExecutorResult _result;
        private Task _currentTask;

        public event EventHandler Completed;

        protected CancellationTokenSource CancellationTokenSource { get; private set; } = new CancellationTokenSource();

        public abstract string Name { get; }

        public bool IsPartOfAWorkflow { get; set; }
        public bool IsRemarkForInternalUseOnly { get; set; }

        public virtual bool SetConfiguration(object configuration)
        {
            return false;
        }
        
        public virtual object GetConfiguration()
        {
            return null;
        }

        public ExecutorResult Result
        {
            get => _result;
            protected set
            {
                // Setting the same value again raises no PropertyChanged.
                if (value != _result)
                {
                    _result = value;
                    RaisePropertyChanged(nameof(Result));
                }
            }
        }

        protected Task CurrentTask
        {
            get => _currentTask;
            set
            {
                // IsCompleted is true for finished, faulted and cancelled tasks alike, so any
                // ended task may be replaced. The subclass method has already been called when
                // this throws; only storing its task is refused.
                if (_currentTask != null && !_currentTask.IsCompleted)
                {
                    throw new InvalidOperationException("The previous task has not completed yet.");
                }
                _currentTask = value;
            }
        }

        public async Task InitializeAsync()
        {
            // The token is read from the current source, so a later CancelAsync reaches this step.
            CurrentTask = OnInitializeAsync(CancellationTokenSource.Token);
            await CurrentTask;
        }

        public async Task ActivateAsync()
        {
            CurrentTask = OnActivateAsync(CancellationTokenSource.Token);
            await CurrentTask;
        }

        public async Task ActivatedAsync()
        {
            CurrentTask = OnActivatedAsync(CancellationTokenSource.Token);
            await CurrentTask;
        }

        public void Deactivate()
        {
            OnDeactivate();
        }

        public void Deinitialize()
        {
            OnDeinitialize();
        }

        public async Task CancelAsync()
        {
            // Returns at once while an earlier CancelAsync is still awaiting the running task.
            // Once that call finishes, the source has been replaced, so a new cancel proceeds.
            if (CancellationTokenSource.IsCancellationRequested)
            {
                return;
            }
            try
            {
                // Exceptions from Cancel, such as those thrown by registered callbacks, are
                // swallowed so that cancellation continues.
                CancellationTokenSource.Cancel();
            }
            catch (Exception) { }

            try
            {
                // Waits for the running step to end so that OnCancelAsync runs after it. Only
                // OperationCanceledException is swallowed; any other failure of the step
                // propagates and skips OnCancelAsync and Completed.
                if (CurrentTask != null)
                {
                    await CurrentTask;
                }
            }
            catch (OperationCanceledException) { }

            // must not be disposed by BaseActivity
            CancellationTokenSource = new CancellationTokenSource();

            // Runs with the fresh source already in place, and Completed is raised only after this
            // subclass cleanup has finished.
            await OnCancelAsync();
            RaiseCompleted();
        }

        public virtual bool HasUnsavedData => false;

        protected virtual Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnActivateAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected virtual void OnDeactivate()
        {
        }

        protected virtual void OnDeinitialize()
        {
            // Overrides should call the base so that the workflow flag is cleared on
            // deinitialization.
            IsPartOfAWorkflow = false;
        }

        protected virtual Task OnCancelAsync()
        {
            return Task.FromResult(0);
        }

        protected void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a completed task is disposed, because Task.Dispose throws on a task that
                // has not completed.
                if (CurrentTask != null && CurrentTask.IsCompleted)
                {
                    // awaiting or accessing the Result of the Task
                    // would throw an Exception if the Task has failed
                    // therefore it is sufficient to check the CurrentTask.Status
                    // instead of having an extra try-catch clause
                    // more information:
                    // https://stackoverflow.com/questions/6097194/how-dispose-pattern-works-with-tasks
                    // https://blogs.msdn.microsoft.com/pfxteam/2011/10/18/task-dispose/
                    CurrentTask.Dispose();
                }

                // Disposes whichever source is current, which is the one created by the last
                // CancelAsync if there was one.
                CancellationTokenSource?.Dispose();
            }
        }

        public void CheckInputValue(string value)
        {
            // Null is rejected, but an empty string passes this overload; length limits come only
            // from the other overloads.
            if (value == null)
            {
                throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }

            // One occurrence of any listed character is enough: "a/b" fails at index 1.
            if (value.IndexOfAny(InvalidInputCharacters) != -1)
            {
                throw new ArgumentException(Text.NotAllowedCharacters);
            }
        }

        public void CheckInputValue(string value, uint maxLength)
        {
            CheckInputValue(value);

            // With maxLength 5, "abcde" passes and "abcdef" (length 6) throws.
            if (value.Length > maxLength)
            {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, maxLength));
            }
        }

        public void CheckInputValue(string value, uint maxLength, uint minLength)
        {
            // Checks run in order: null and characters first, then maximum, then minimum. With
            // minLength 3, "ab" throws here only after passing the earlier checks.
            CheckInputValue(value, maxLength);

            if (value.Length < minLength)
            {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMinCharacters, minLength));
            }
        }
    }
}
