using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
    /// <summary>
    /// View model of the linearity adjustment (the listed base activity's and the base of the
    /// others): the steps the balance went through and the Proceed (start, finish), Reset and
    /// Repeat commands.
    /// </summary>
    public class LinearityBaseAdjustmentActivityViewModel : ObservableObject, IViewModel
    {
        protected static readonly ILogger Logger = new Logger();

        private readonly LinearityBaseAdjustmentActivity _activity;

        public LinearityBaseAdjustmentActivityViewModel(LinearityBaseAdjustmentActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            EventNotifier = eventNotifier;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(() => _activity.Reset(), CanReset);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == LinearityState.ReadyToFinish);

            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        protected LinearityBaseAdjustmentActivity Activity => _activity;

        protected IEventNotifier EventNotifier { get; }

        public string Name => _activity.Name;

        public LinearityState State => _activity.State;

        public ExecutorResult Result => _activity.Result;

        public ObservableCollection<LinearityStep> Steps => _activity.Steps;

        public LinearityMethod SelectedMethod
        {
            get { return _activity.SelectedMethod; }
            set { _activity.SelectedMethod = value; }
        }

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public virtual string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case LinearityState.None:
                    case LinearityState.AwaitingStart:
                        return Text.Start;
                    case LinearityState.ReadyToFinish:
                        return Text.Finish;
                    default:
                        return Text.Next;
                }
            }
        }

        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case LinearityState.None:
                    case LinearityState.AwaitingStart:
                        return new Instruction(Text.StartAdjustmentInstruction);
                    case LinearityState.AwaitingApprovedModeSwitch:
                    case LinearityState.SwitchingMode:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case LinearityState.ReadyToFinish:
                        if (_activity.ZeroFailed)
                        {
                            return new Instruction(Text.ZeroingFailed, Text.RemoveCauseAndRestartTest, InstructionCharacter.Error);
                        }
                        return _activity.Result == ExecutorResult.Passed
                            ? new Instruction(Text.FinishAdjustmentInstruction, InstructionCharacter.Passed)
                            : new Instruction(Text.FinishAdjustmentInstruction, InstructionCharacter.Error);
                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        public virtual bool CanProceed()
        {
            return _activity.State == LinearityState.None || _activity.State == LinearityState.AwaitingStart || _activity.State == LinearityState.ReadyToFinish;
        }

        public virtual bool CanReset()
        {
            return _activity.State != LinearityState.None && _activity.State != LinearityState.AwaitingStart && _activity.State != LinearityState.Finished;
        }

        /// <summary>
        /// Starts the adjustment, or finishes it once it is ready.
        /// </summary>
        protected virtual async void Proceed()
        {
            try
            {
                if (_activity.State == LinearityState.ReadyToFinish)
                {
                    _activity.Finish();
                }
                else if (_activity.State == LinearityState.None || _activity.State == LinearityState.AwaitingStart)
                {
                    await _activity.StartAsync();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                EventNotifier?.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LinearityBaseAdjustmentActivity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RepeatCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(State));
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ProceedLabel));
            }
            else if (e.PropertyName == nameof(LinearityBaseAdjustmentActivity.SelectedMethod))
            {
                RaisePropertyChanged(nameof(SelectedMethod));
            }
        }
    }
}
