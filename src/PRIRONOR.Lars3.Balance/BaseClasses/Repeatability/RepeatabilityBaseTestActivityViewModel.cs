using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Balance.BaseClasses.Test;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// Base of the repeatability view models: binds the activity's state and error to the
    /// instruction and the Proceed, Reset and Repeat commands; the derived view models add the
    /// test's own settings fields and states.
    /// </summary>
    public abstract class RepeatabilityBaseTestActivityViewModel : MeasurementTestBaseActivityViewModel
    {
        private readonly RepeatabilityBaseTestActivity _activity;

        protected RepeatabilityBaseTestActivityViewModel(RepeatabilityBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            RepeatCommand = new DelegateCommand(Repeat, CanRepeat);
            OpenSopCommand = new DelegateCommand(OpenSop);

            _activity.PropertyChanged += (sender, e) => _activity_PropertyChanged(sender, e);
            _activity.RepeatTestSettings.PropertyChanged += (sender, e) => _settings_PropertyChanged(sender, e);
        }

        protected RepeatabilityBaseTestActivity Activity => _activity;

        public RepeatabilityState State => _activity.State;

        public ErrorState ErrorState => _activity.ErrorState;

        public ExecutorResult Result => _activity.Result;

        /// <summary>
        /// The unit the weights are entered and shown in: the measurement unit of the settings.
        /// </summary>
        public Unit DisplayUnit => _activity.RepeatTestSettings.MeasurementUnit;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public DelegateCommand OpenSopCommand { get; }

        /// <summary>
        /// The settings are shown until they are confirmed.
        /// </summary>
        public virtual bool SettingsVisible => _activity.State == RepeatabilityState.Initialized || _activity.State == RepeatabilityState.AwaitingSettingsConfirmation;

        public virtual bool SopTestProceduresLinkVisible => false;

        public virtual string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case RepeatabilityState.Initialized:
                    case RepeatabilityState.AwaitingSettingsConfirmation:
                        return Text.Start;
                    case RepeatabilityState.ReadyToFinish:
                        return Text.Finish;
                    default:
                        return Text.Next;
                }
            }
        }

        /// <summary>
        /// The instruction of the error first, else the one of the state.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                var errorInstruction = InstructionErrorState;
                if (errorInstruction != null)
                {
                    return errorInstruction;
                }

                switch (_activity.State)
                {
                    case RepeatabilityState.Initialized:
                        return new Instruction(Text.ClickStartInstruction);
                    case RepeatabilityState.AwaitingSettingsConfirmation:
                        return new Instruction(Text.ConfirmTestSettingsInstruction, Text.ClickStartInstruction);
                    case RepeatabilityState.AwaitingApprovedModeSwitch:
                    case RepeatabilityState.SwitchingMode:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case RepeatabilityState.AwaitingPanEmptyConfirmation:
                        return new Instruction(Text.EmptyWeighingPanInstruction, Text.ConfirmWithNextInstruction);
                    case RepeatabilityState.AwaitingEmptyStability:
                    case RepeatabilityState.AwaitingLoadStability:
                        return new Instruction(Text.WaitingForStabilityInstruction, InstructionCharacter.Instrument);
                    case RepeatabilityState.Taring:
                        return new Instruction(Text.TaringInstruction);
                    case RepeatabilityState.TakingMeasurement:
                        return new Instruction(Text.TakingMeasurementInstruction);
                    case RepeatabilityState.ReadyToFinish:
                        return new Instruction(Text.FinishTestInstruction);
                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        /// <summary>
        /// The instruction for the activity's error; null without error.
        /// </summary>
        protected virtual Instruction InstructionErrorState
        {
            get
            {
                switch (ErrorState)
                {
                    case ErrorState.NoValidWeight:
                        return new Instruction(Text.NoValidWeightError, Text.NoValidWeightInstruction, InstructionCharacter.Error);
                    case ErrorState.WrongBalanceUnit:
                        return new Instruction(Text.InvalidBalanceUnitSettingError, Text.InvalidBalanceUnitSettingInstruction, InstructionCharacter.Error);
                    case ErrorState.WrongDsmUnit:
                        return new Instruction(Text.UnsupportedDsmUnitError, Text.UnsupportedDsmUnitInstruction, InstructionCharacter.Error);
                    case ErrorState.InstrumentBusy:
                        return new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.Error);
                    default:
                        return null;
                }
            }
        }

        public virtual bool CanProceed()
        {
            switch (_activity.State)
            {
                case RepeatabilityState.Initialized:
                case RepeatabilityState.AwaitingSettingsConfirmation:
                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                case RepeatabilityState.ReadyToFinish:
                    return !HasErrors && !_activity.HasErrors;
                default:
                    return false;
            }
        }

        public virtual bool CanReset()
        {
            return _activity.State != RepeatabilityState.Initialized
                && _activity.State != RepeatabilityState.SwitchingMode
                && _activity.State != RepeatabilityState.AwaitingApprovedModeSwitch;
        }

        public virtual bool CanRepeat()
        {
            return _activity.State == RepeatabilityState.ReadyToFinish;
        }

        /// <summary>
        /// Starts the run, confirms the empty pan or finishes, as the state asks for.
        /// </summary>
        protected virtual async void Proceed()
        {
            await RunProceedStepAsync(async () =>
            {
                switch (_activity.State)
                {
                    case RepeatabilityState.Initialized:
                    case RepeatabilityState.AwaitingSettingsConfirmation:
                        ResetToModelValues();
                        await _activity.StartAsync();
                        break;
                    case RepeatabilityState.AwaitingPanEmptyConfirmation:
                        _activity.ConfirmPanEmpty();
                        break;
                    case RepeatabilityState.ReadyToFinish:
                        _activity.Finish();
                        break;
                }
            });
        }

        protected override void ResetActivity()
        {
            _activity.Reset();
        }

        protected virtual void Repeat()
        {
            try
            {
                _activity.Repeat();
            }
            catch (InvalidOperationException exception)
            {
                Logger.Error(exception);
            }
        }

        protected virtual void OpenSop()
        {
        }

        /// <summary>
        /// A state or error change refreshes the commands and the instruction.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(RepeatabilityBaseTestActivity.State):
                case nameof(RepeatabilityBaseTestActivity.ErrorState):
                    ProceedCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RepeatCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged(nameof(State));
                    RaisePropertyChanged(nameof(ErrorState));
                    RaisePropertyChanged(nameof(ProceedLabel));
                    RaisePropertyChanged(nameof(SettingsVisible));
                    break;
                case nameof(BaseActivity.Result):
                    RaisePropertyChanged(nameof(Result));
                    break;
            }
        }

        protected virtual void _settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
