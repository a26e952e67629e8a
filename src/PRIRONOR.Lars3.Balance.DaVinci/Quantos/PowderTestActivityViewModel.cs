using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// View model of the powder dosing test: the data are entered on the activity, Proceed takes
    /// each step up to the finish, Repeat starts again after an error.
    /// </summary>
    public class PowderTestActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private bool _running;
        private readonly PowderTestActivity _activity;

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand RepeatCommand { get; }

        public string Name => _activity.Name;

        public PowderTestActivity Activity => _activity;

        public PowderTestState State => _activity.State;

        public PowderTestActivityViewModel(PowderTestActivity activity)
        {
            _activity = activity;
            ProceedCommand = new DelegateCommand(() => Run(_activity.Proceed), () => !_running && _activity.State != PowderTestState.MotorMoving);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == PowderTestState.ErrorState || _activity.State == PowderTestState.SetZeroErrorState);
            _activity.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(PowderTestActivity.State))
                    return;
                RaisePropertyChanged(nameof(State));
                RaiseCanExecuteChanged();
            };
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
            RepeatCommand.RaiseCanExecuteChanged();
        }
    }
}
