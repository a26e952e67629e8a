/*
 * Adapts one IActivity to the IExecutable contract. The constructor subscribes to the activity's
 * PropertyChanged and Completed events and re-raises both from this wrapper, so listeners bound to
 * the wrapper see the activity's changes. Name, CurrentPath, Result and HasUnsavedData read
 * straight through to the activity, and backward navigation is never offered.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
namespace PRIRONOR.Lars3.Activity
{
    public class ActivityExecutable : ObservableObject, IExecutable
    {
        public ActivityExecutable(IActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            // The activity is stored before subscribing, and the handlers forward its events for
            // as long as the activity holds them.
            CurrentActivity = activity;

            CurrentActivity.PropertyChanged += CurrentActivity_PropertyChanged;
            CurrentActivity.Completed += CurrentActivity_Completed;
        }

        private void CurrentActivity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards the same property name, so a change to Result on the activity appears here
            // as a change to Result, which reads through.
            RaisePropertyChanged(e.PropertyName);
        }

        private void CurrentActivity_Completed(object sender, EventArgs e)
        {
            RaiseCompleted();
        }

        public bool HasUnsavedData => CurrentActivity.HasUnsavedData;

        public event EventHandler Completed;

        public string Name => CurrentActivity.Name;

        public string CurrentPath => CurrentActivity.Name;

        public Task BackAsync()
        {
            // CanBack is always false, so callers that check it first never reach this throw.
            throw new InvalidOperationException();
        }

        public bool CanBack => false;

        public IActivity CurrentActivity { get; }

        public ExecutorResult Result => CurrentActivity.Result;

        public Task CancelAsync()
        {
            return CurrentActivity.CancelAsync();
        }

        private void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns an already completed task; the wrapped activity's own InitializeAsync is not
        /// called from here.
        /// </summary>
        public Task InitializeAsync() => Task.FromResult(0);
    }
}
