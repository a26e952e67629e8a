using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// Runs a workflow of chapters through the Executor. The dashboard activity is shown while no
    /// item runs; starting an item makes its activity the current activity, and when that activity
    /// completes the dashboard comes back and the next item is marked. The workflow completes when
    /// the dashboard completes.
    /// </summary>
    public abstract class WorkflowExecutable : ObservableObject, IExecutable
    {
        private ObservableCollection<Chapter> _chapters = new ObservableCollection<Chapter>();
        private IActivity _dashBoard;
        private IActivity _itemActivity;
        private bool _canFinish;
        private bool _isLeavingItem;
        private bool _isCanceling;

        public event EventHandler Completed;

        protected WorkflowExecutable(IRecordService recordService)
        {
            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            RecordService = recordService;
        }

        protected IRecordService RecordService { get; }

        public abstract string Name { get; }

        public ObservableCollection<Chapter> Chapters
        {
            get { return _chapters; }
            protected set
            {
                _chapters = value;
                RaisePropertyChanged(nameof(Chapters));
            }
        }

        /// <summary>
        /// The activity that shows the chapters and starts the items. Its completion completes the
        /// workflow.
        /// </summary>
        public IActivity DashBoard
        {
            get { return _dashBoard; }
            protected set
            {
                if (_dashBoard != null)
                {
                    _dashBoard.Completed -= OnDashBoardCompleted;
                }

                _dashBoard = value;
                if (_dashBoard != null)
                {
                    _dashBoard.Completed += OnDashBoardCompleted;
                }

                RaisePropertyChanged(nameof(DashBoard));
            }
        }

        /// <summary>
        /// The activity of the running item, else the dashboard.
        /// </summary>
        public IActivity CurrentActivity
        {
            get { return _itemActivity ?? _dashBoard; }
        }

        public string CurrentPath
        {
            get { return _itemActivity == null ? Name : Name + " / " + _itemActivity.Name; }
        }

        public virtual bool CanFinish
        {
            get { return _canFinish; }
            protected set
            {
                if (value != _canFinish)
                {
                    _canFinish = value;
                    RaisePropertyChanged(nameof(CanFinish));
                }
            }
        }

        public virtual bool HasUnsavedData
        {
            get
            {
                return Chapters.Any(chapter => chapter.Items.Any(item => item.HasUnsavedData)) ||
                       (_dashBoard != null && _dashBoard.HasUnsavedData);
            }
        }

        public virtual ExecutorResult Result
        {
            get { return _dashBoard != null ? _dashBoard.Result : ExecutorResult.NoInfo; }
        }

        /// <summary>
        /// Back leaves a running item for the dashboard.
        /// </summary>
        public virtual bool CanBack
        {
            get { return _itemActivity != null; }
        }

        public virtual async Task BackAsync()
        {
            if (_itemActivity == null)
            {
                throw new InvalidOperationException();
            }

            await LeaveItemAsync();
        }

        /// <summary>
        /// The dashboard must be set before; it becomes the current activity.
        /// </summary>
        public virtual Task InitializeAsync()
        {
            if (_dashBoard == null)
            {
                throw new InvalidOperationException("The workflow has no dashboard.");
            }

            UpdateIsNext();
            return Task.FromResult(0);
        }

        public virtual async Task CancelAsync()
        {
            _isCanceling = true;
            try
            {
                if (_itemActivity != null)
                {
                    await LeaveItemAsync();
                }

                if (_dashBoard != null)
                {
                    await _dashBoard.CancelAsync();
                }
            }
            finally
            {
                _isCanceling = false;
            }
        }

        /// <summary>
        /// By default an item of an open chapter can start while no other item runs.
        /// </summary>
        public virtual bool CanStartItem(IWorkflowItem item)
        {
            return item != null && _itemActivity == null && Chapters.Any(chapter => chapter.IsOpen && chapter.Items.Contains(item));
        }

        /// <summary>
        /// Makes the activity of the item the current activity. An item without an activity (the
        /// certificate) is answered on the dashboard, so only the next item is updated.
        /// </summary>
        public virtual void StartItem(IWorkflowItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var activity = item.Start();
            if (activity == null)
            {
                UpdateIsNext();
                return;
            }

            _itemActivity = activity;
            activity.Completed += ItemActivity_Completed;
            RaiseCurrentActivityChanged();
        }

        /// <summary>
        /// Marks the first mandatory item of the open chapters that is not done yet as the next one.
        /// </summary>
        protected virtual void UpdateIsNext()
        {
            var items = Chapters.Where(chapter => chapter.IsOpen).SelectMany(chapter => chapter.Items).ToList();
            var next = items.FirstOrDefault(item => item.IsMandatory && !IsDone(item.Result));
            foreach (var item in items)
            {
                item.IsNext = ReferenceEquals(item, next);
            }
        }

        /// <summary>
        /// Called when the activity of an item completes, while it is still the current activity.
        /// </summary>
        protected virtual void PreProcessWhenCurrentActivityIsCompleted()
        {
        }

        private static bool IsDone(ExecutorResult result)
        {
            return result == ExecutorResult.Passed || result == ExecutorResult.Failed ||
                   result == ExecutorResult.Attention || result == ExecutorResult.NotAvailable;
        }

        private async Task LeaveItemAsync()
        {
            _isLeavingItem = true;
            try
            {
                var activity = _itemActivity;
                await activity.CancelAsync();
                // An activity that raised no Completed on cancel is left here.
                if (ReferenceEquals(activity, _itemActivity))
                {
                    activity.Completed -= ItemActivity_Completed;
                    _itemActivity = null;
                }
            }
            finally
            {
                _isLeavingItem = false;
            }

            RaisePropertyChanged(nameof(CanBack));
            RaisePropertyChanged(nameof(CurrentPath));
        }

        private void ItemActivity_Completed(object sender, EventArgs e)
        {
            var activity = (IActivity)sender;
            activity.Completed -= ItemActivity_Completed;
            if (!ReferenceEquals(activity, _itemActivity))
            {
                return;
            }

            if (_isLeavingItem)
            {
                _itemActivity = null;
                return;
            }

            PreProcessWhenCurrentActivityIsCompleted();
            _itemActivity = null;
            RaiseCurrentActivityChanged();
            UpdateIsNext();
        }

        private void OnDashBoardCompleted(object sender, EventArgs e)
        {
            if (!_isCanceling)
            {
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Executor switches activities on this change. On a UI thread the change is posted, so
        /// the code that started an item can still configure its activity before the switch.
        /// </summary>
        private void RaiseCurrentActivityChanged()
        {
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => RaiseActivityProperties(), null);
            }
            else
            {
                RaiseActivityProperties();
            }
        }

        private void RaiseActivityProperties()
        {
            RaisePropertyChanged(nameof(CurrentActivity));
            RaisePropertyChanged(nameof(CanBack));
            RaisePropertyChanged(nameof(CurrentPath));
        }
    }
}
