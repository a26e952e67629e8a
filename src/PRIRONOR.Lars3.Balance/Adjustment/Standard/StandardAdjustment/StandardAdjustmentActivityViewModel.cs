using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment
{
    /// <summary>
    /// Exposes the standard adjustment activity to the view: its state, error and result mapped to
    /// an instruction, and the Proceed (start, finish), Reset and Repeat commands. Balance families
    /// derive from it to change single instructions.
    /// </summary>
    public class StandardAdjustmentActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly StandardAdjustmentActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public string Name => _activity.Name;

        public ErrorState ErrorState => _activity.ErrorState;

        public ExecutorResult Result => _activity.Result;

        protected IEventNotifier EventNotifier => _eventNotifier;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        /// <summary>
        /// An error state takes priority over the step instruction; when ready to finish, the
        /// result is shown.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                if (ErrorState == ErrorState.InstrumentBusy)
                    return new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.Information);

                switch (_activity.State)
                {
                    case StandardAdjustmentState.Activated:
                    case StandardAdjustmentState.AwaitingSettingsConfirmation:
                        return new Instruction(Text.StartAdjustmentInstruction);
                    case StandardAdjustmentState.SwitchingModes:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);
                    case StandardAdjustmentState.ReadyToFinish:
                    case StandardAdjustmentState.Finished:
                        switch (Result)
                        {
                            case ExecutorResult.Passed:
                                return new Instruction(Text.AdjustmentResultPassed, Text.FinishAdjustmentInstruction, InstructionCharacter.Check);
                            case ExecutorResult.Canceled:
                                return new Instruction(Text.AdjustmentResultCancel, Text.ClickFinishToCloseTheAdjustment, InstructionCharacter.Information);
                            case ExecutorResult.Failed:
                                return new Instruction(Text.AdjustmentResultFailed, Text.FinishAdjustmentInstruction, InstructionCharacter.Information);
                            default:
                                return new Instruction(Text.FinishAdjustmentInstruction);
                        }
                    default:
                        return new Instruction(Text.AdjustmentProceeding);
                }
            }
        }

        public StandardAdjustmentActivityViewModel(StandardAdjustmentActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null)
                throw new ArgumentNullException(nameof(eventNotifier));

            _activity = activity;
            _eventNotifier = eventNotifier;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(() => _activity.Reset(), () => _activity.State != StandardAdjustmentState.AwaitingSettingsConfirmation);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == StandardAdjustmentState.ReadyToFinish);
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public virtual bool CanProceed()
        {
            return _activity.State == StandardAdjustmentState.AwaitingSettingsConfirmation || _activity.State == StandardAdjustmentState.ReadyToFinish;
        }

        /// <summary>
        /// Starts the adjustment, or finishes it once it is ready.
        /// </summary>
        protected virtual async void Proceed()
        {
            try
            {
                if (_activity.State == StandardAdjustmentState.ReadyToFinish)
                {
                    _activity.Finish();
                }
                else if (_activity.State == StandardAdjustmentState.AwaitingSettingsConfirmation)
                {
                    await _activity.StartAsync();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// State, error and result changes all change the instruction; the state also what the
        /// commands may do.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            ResetCommand.RaiseCanExecuteChanged();
            RepeatCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ErrorState));
            RaisePropertyChanged(nameof(Result));
            RaisePropertyChanged(nameof(Instruction));
        }
    }
}
