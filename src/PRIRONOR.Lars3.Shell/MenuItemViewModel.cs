using System.ComponentModel;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// A menu item as the shell shows it.
    /// </summary>
    public interface IMenuItemViewModel
    {
        /// <summary>
        /// The translated display name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The full type name of the activity, executable or tool.
        /// </summary>
        string Type { get; }

        bool IsExecuting { get; }
    }

    /// <summary>
    /// A menu item starting an activity, executable or tool (T). While the instance it started
    /// runs, the item is marked executing; once the executor no longer runs it on top, the mark
    /// and the instance are cleared.
    /// </summary>
    public class MenuItemViewModel<T> : ObservableObject, IMenuItemViewModel where T : class
    {
        private readonly IExecutor _executor;
        private bool _isExecuting;
        private T _currentInstance;

        public MenuItemViewModel(IExecutor executor, IItem item)
        {
            _executor = executor;
            Item = item;
        }

        public IItem Item { get; }

        public string Type => Item.Type;

        public string DisplayName => LocalizationManager.Translate(Item.DisplayName);

        public bool IsExecuting
        {
            get { return _isExecuting; }
            private set
            {
                if (value != _isExecuting)
                {
                    _isExecuting = value;
                    RaisePropertyChanged(nameof(IsExecuting));
                }
            }
        }

        /// <summary>
        /// The instance started from this item; the executor is watched only while there is one.
        /// </summary>
        public T CurrentInstance
        {
            get { return _currentInstance; }
            set
            {
                if (_currentInstance == null && value != null)
                    _executor.PropertyChanged += ExecutorPropertyChanged;
                else if (_currentInstance != null && value == null)
                    _executor.PropertyChanged -= ExecutorPropertyChanged;
                _currentInstance = value;
            }
        }

        public void SetIsExecuting()
        {
            IsExecuting = true;
        }

        public void SetIsNotExecuting()
        {
            IsExecuting = false;
        }

        private void ExecutorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IExecutor.CurrentExecutable) || CurrentInstance == null)
                return;

            var executable = _executor.CurrentExecutable;
            var running = ReferenceEquals(executable, CurrentInstance) || ReferenceEquals(executable?.CurrentActivity, CurrentInstance);
            if (!running)
            {
                CurrentInstance = null;
                SetIsNotExecuting();
            }
        }
    }
}
