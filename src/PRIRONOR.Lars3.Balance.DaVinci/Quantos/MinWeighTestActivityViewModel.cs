using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// View model of the minimum weigh test: the data are entered on the activity, Proceed takes
    /// each step up to the finish, Repeat records the run and starts again with the same data,
    /// Reset starts again from scratch.
    /// </summary>
    public class MinWeighTestActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private bool _running;
        private readonly MinWeighTestActivity _activity;

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand ResetCommand { get; }
        public DelegateCommand RepeatCommand { get; }

        public string Name => _activity.Name;

        public MinWeighTestActivity Activity => _activity;

        public MinWeighTestState State => _activity.State;

        public MinWeighTestActivityViewModel(MinWeighTestActivity activity)
        {
            _activity = activity;
            ProceedCommand = new DelegateCommand(() => Run(_activity.Proceed), () => !_running && _activity.State != MinWeighTestState.MotorMoving);
            ResetCommand = new DelegateCommand(() => Run(_activity.ResetActivity), () => !_running && _activity.State != MinWeighTestState.MotorMoving);
            RepeatCommand = new DelegateCommand(() => Run(_activity.RepeatActivity), () => !_running && IsReadyToFinish());
            _activity.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(MinWeighTestActivity.State))
                    return;
                RaisePropertyChanged(nameof(State));
                RaiseCanExecuteChanged();
            };
        }

        private bool IsReadyToFinish()
        {
            return _activity.State == MinWeighTestState.ReadyToFinish || _activity.State == MinWeighTestState.ReadyToFinishWithError;
        }

        /// <summary>
        /// No other step is offered while one runs. Exceptions of a step are logged so that they
        /// do not escape the async command.
        /// </summary>
        private async void Run(Func<Task> step)
        {
            _running = true;
            RaiseCanExecuteChanged();
            try
            {
                await step();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                _running = false;
                RaiseCanExecuteChanged();
            }
        }

        private void RaiseCanExecuteChanged()
        {
            ProceedCommand.RaiseCanExecuteChanged();
            ResetCommand.RaiseCanExecuteChanged();
            RepeatCommand.RaiseCanExecuteChanged();
        }
    }
}
