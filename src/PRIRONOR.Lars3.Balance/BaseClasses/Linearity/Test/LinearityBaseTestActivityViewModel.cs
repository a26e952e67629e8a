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

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// Base of the linearity test view models: binds the activity's state and error to the
    /// instruction and the Proceed, Undo, Reset and Repeat commands, and the settings fields to
    /// the activity's settings.
    /// </summary>
    public abstract class LinearityBaseTestActivityViewModel : MeasurementTestBaseActivityViewModel
    {
        private readonly LinearityBaseTestActivity _activity;

        protected LinearityBaseTestActivityViewModel(LinearityBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            UndoCommand = new DelegateCommand(() => _activity.Undo(), CanUndo);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == LinearityTestState.ReadyToFinish);

            if (UnitMethods.IsSupported(DisplayUnit))
            {
                RegisterProperty<Weight, string>(_activity.Settings, nameof(ILinearityTestSettings.TestWeight),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit));
                RegisterProperty<Weight, string>(_activity.Settings, nameof(ILinearityTestSettings.Tolerance),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit, true));
            }

            _activity.PropertyChanged += (sender, e) => _activity_PropertyChanged(sender, e);
        }

        protected LinearityBaseTestActivity Activity => _activity;

        public LinearityTestState State => _activity.State;

        public ErrorState ErrorState => _activity.ErrorState;

        public ExecutorResult Result => _activity.Result;

        public ILinearityTestResult LinTestResult => _activity.LinTestResult;

        /// <summary>
        /// The unit the weights are entered and shown in: the measurement unit of the settings.
        /// </summary>
        public Unit DisplayUnit => _activity.Settings.MeasurementUnit;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand UndoCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public string TestWeight
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public string Tolerance
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public virtual bool SettingsVisible => _activity.State == LinearityTestState.AwaitingSettingsConfirmation;

        public virtual bool MeasurementVisible => !SettingsVisible;

        public virtual string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case LinearityTestState.AwaitingSettingsConfirmation:
                        return Text.Start;
                    case LinearityTestState.ReadyToFinish:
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
                    case LinearityTestState.AwaitingSettingsConfirmation:
                        return new Instruction(Text.ConfirmTestSettingsInstruction, Text.ClickStartInstruction);
                    case LinearityTestState.SwitchingMode:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case LinearityTestState.AwaitingPanEmptyConfirmation:
                        return new Instruction(Text.EmptyWeighingPanInstruction, Text.ConfirmWithNextInstruction);
                    case LinearityTestState.AwaitingEmptyStability:
                    case LinearityTestState.AwaitingEmptyTakeoverStability:
                    case LinearityTestState.AwaitingTestWeightLoadStability:
                    case LinearityTestState.AwaitingPreloadStability:
                        return new Instruction(Text.WaitingForStabilityInstruction, InstructionCharacter.Instrument);
                    case LinearityTestState.AwaitingUnload:
                        return new Instruction(Text.RemoveTestWeightInstruction);
                    case LinearityTestState.Taring:
                        return new Instruction(Text.TaringInstruction);
                    case LinearityTestState.ReadyToFinish:
                        switch (_activity.LinTestResult.TestResult)
                        {
                            case TestResult.Passed:
                                return new Instruction(Text.TestPassedInstruction, Text.FinishTestInstruction, InstructionCharacter.Passed);
                            case TestResult.Failed:
                                return new Instruction(Text.TestFailedInstruction, Text.RepeatTestOrRepairBalanceInstruction, InstructionCharacter.Error);
                            default:
                                return new Instruction(Text.TestCanceledInstruction, Text.FinishTestInstruction, InstructionCharacter.Error);
                        }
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
                case LinearityTestState.AwaitingSettingsConfirmation:
                    return !HasErrors;
                case LinearityTestState.AwaitingPanEmptyConfirmation:
                case LinearityTestState.AwaitingTestWeightTakeoverRequest:
                case LinearityTestState.AwaitingEmptyTakeoverRequest:
                case LinearityTestState.AwaitingPreloadWeightTakeoverRequest:
                case LinearityTestState.ReadyToFinish:
                    return true;
                default:
                    return false;
            }
        }

        public virtual bool CanUndo()
        {
            return _activity.CanUndo();
        }

        public virtual bool CanReset()
        {
            return _activity.State != LinearityTestState.SwitchingMode;
        }

        /// <summary>
        /// Starts the run, confirms the empty pan, takes the weight or finishes, as the state asks
        /// for.
        /// </summary>
        protected virtual async void Proceed()
        {
            await RunProceedStepAsync(async () =>
            {
                switch (_activity.State)
                {
                    case LinearityTestState.AwaitingSettingsConfirmation:
                        ResetToModelValues();
                        _activity.ConfirmSettings();
                        await _activity.StartAsync();
                        break;
                    case LinearityTestState.AwaitingPanEmptyConfirmation:
                        _activity.ConfirmPanEmpty();
                        break;
                    case LinearityTestState.AwaitingTestWeightTakeoverRequest:
                    case LinearityTestState.AwaitingEmptyTakeoverRequest:
                    case LinearityTestState.AwaitingPreloadWeightTakeoverRequest:
                        _activity.TakeWeight();
                        break;
                    case LinearityTestState.ReadyToFinish:
                        _activity.Finish();
                        break;
                }
            });
        }

        protected override void ResetActivity()
        {
            _activity.Reset();
        }

        /// <summary>
        /// A state or error change refreshes the commands and the instruction.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(LinearityBaseTestActivity.State):
                case nameof(LinearityBaseTestActivity.ErrorState):
                    ProceedCommand.RaiseCanExecuteChanged();
                    UndoCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RepeatCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged(nameof(State));
                    RaisePropertyChanged(nameof(ProceedLabel));
                    RaisePropertyChanged(nameof(SettingsVisible));
                    RaisePropertyChanged(nameof(MeasurementVisible));
                    break;
                case nameof(LinearityBaseTestActivity.LinTestResult):
                    RaisePropertyChanged(nameof(LinTestResult));
                    break;
                case nameof(BaseActivity.Result):
                    RaisePropertyChanged(nameof(Result));
                    break;
            }
        }
    }
}
