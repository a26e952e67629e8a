using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.History;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// Change-history variant of the history view model: Start reads the changes from the balance;
    /// one row per change is exported.
    /// </summary>
    public class ChangeHistoryActivityViewModel : HistoryActivityViewModel
    {
        private readonly ChangeHistoryActivity _activity;

        public ChangeHistoryActivityViewModel(ChangeHistoryActivity activity) : base(activity)
        {
            _activity = activity;
            StartCommand = new DelegateCommand(Start, () => _activity.State != ChangeHistoryState.Reading);
            _activity.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(ChangeHistoryActivity.State))
                    return;
                RaisePropertyChanged(nameof(State));
                StartCommand.RaiseCanExecuteChanged();
            };
        }

        public DelegateCommand StartCommand { get; }

        public ChangeHistoryState State => _activity.State;

        private async void Start()
        {
            try
            {
                await _activity.Start();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        protected override IEnumerable<string[]> ExportItem(IHistoryItem item)
        {
            return new[] { new[] { item.Name, item.Timestamp.ToString() } };
        }
    }
}
