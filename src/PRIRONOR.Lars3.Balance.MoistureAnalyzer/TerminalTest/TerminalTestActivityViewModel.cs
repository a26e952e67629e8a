using System;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.TerminalTest
{
    /// <summary>
    /// View model of the terminal test: each test of the list is run, Reset clears the results,
    /// Repeat records them and clears them, Finish records them and ends the test.
    /// </summary>
    public class TerminalTestActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly TerminalTestActivity _activity;

        public TerminalTestActivityViewModel(TerminalTestActivity activity)
        {
            _activity = activity;
            RunTestCommand = new DelegateCommand<TestItem>(RunTest, item => IsIdle());
            ResetCommand = new DelegateCommand(() => _activity.Reset(), IsIdle);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), IsIdle);
            FinishCommand = new DelegateCommand(() => _activity.Finish(), IsIdle);
            _activity.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(TerminalTestActivity.State))
                    return;
                RaisePropertyChanged(nameof(State));
                RunTestCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RepeatCommand.RaiseCanExecuteChanged();
                FinishCommand.RaiseCanExecuteChanged();
            };
        }

        public DelegateCommand<TestItem> RunTestCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public DelegateCommand FinishCommand { get; }

        public string Name => _activity.Name;

        public ActivityState State => _activity.State;

        public System.Collections.Generic.IList<TestItem> Items => _activity.Items;

        /// <summary>
        /// No command while a test runs.
        /// </summary>
        private bool IsIdle()
        {
            return _activity.State != ActivityState.RunningTest;
        }

        private async void RunTest(TestItem item)
        {
            try
            {
                await _activity.RunTest(item);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
