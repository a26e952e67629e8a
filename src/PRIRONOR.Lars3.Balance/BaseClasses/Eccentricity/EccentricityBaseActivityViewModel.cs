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

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity
{
    /// <summary>
    /// Base of the eccentricity test and adjustment view models: the test weight and tolerance
    /// fields, the instruction for state and error, and the Proceed, Undo, Reset and Repeat
    /// commands; the screen of the eccentricity activities that have no view model of their own.
    /// An activity that waits in Initialized (the mass comparator's) is started from there.
    /// </summary>
    public class EccentricityBaseActivityViewModel : MeasurementTestBaseActivityViewModel
    {
        private readonly EccentricityBaseActivity _activity;

        public EccentricityBaseActivityViewModel(EccentricityBaseActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            UndoCommand = new DelegateCommand(() => _activity.Undo(), () => _activity.CanUndo());
            ResetCommand = new DelegateCommand(Reset, CanReset);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == EccentricityState.ReadyToFinish);
            OpenSopCommand = new DelegateCommand(OpenSop);

            if (UnitMethods.IsSupported(DisplayUnit))
            {
                RegisterProperty<Weight, string>(_activity.Settings, nameof(IEccentricityBaseSettings.TestWeight),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit));
                RegisterProperty<Weight, string>(_activity.Settings, nameof(IEccentricityBaseSettings.Tolerance),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit, true));
            }

            _activity.PropertyChanged += (sender, e) => _activity_PropertyChanged(sender, e);
        }

        protected EccentricityBaseActivity Activity => _activity;

        public EccentricityState State => _activity.State;

        public ErrorState ErrorState => _activity.ErrorState;

        public ExecutorResult Result => _activity.Result;

        public Unit DisplayUnit => _activity.Settings.MeasurementUnit;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand UndoCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public DelegateCommand OpenSopCommand { get; }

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

        public virtual bool SettingsVisible => _activity.State == EccentricityState.Initialized || _activity.State == EccentricityState.AwaitingSettingsConfirmation;

        public virtual bool MeasurementVisible => !SettingsVisible;

        public virtual bool SopTestProceduresLinkVisible => MediaManager != null && MediaManager.IsDocumentAvailable("EccentricitySopDocumentNumber");

        public virtual string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case EccentricityState.Initialized:
                    case EccentricityState.AwaitingSettingsConfirmation:
                        return Text.Start;
                    case EccentricityState.ReadyToFinish:
                    case EccentricityState.Finishing:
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
                    case EccentricityState.Initialized:
                    case EccentricityState.AwaitingSettingsConfirmation:
                        return new Instruction(Text.ConfirmTestSettingsInstruction, Text.ClickStartInstruction);
                    case EccentricityState.AwaitingApprovedModeSwitch:
                    case EccentricityState.SwitchingMode:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case EccentricityState.AwaitingPanEmptyConfirmation:
                        return new Instruction(Text.EmptyWeighingPanInstruction, Text.ConfirmWithNextInstruction);
                    case EccentricityState.AwaitingEmptyStability:
                        return new Instruction(Text.WaitingForStabilityInstruction, InstructionCharacter.Instrument);
                    case EccentricityState.ReadyToFinish:
                        return _activity.Result == ExecutorResult.Passed
                            ? new Instruction(Text.TestPassedInstruction, Text.FinishTestInstruction, InstructionCharacter.Passed)
                            : new Instruction(Text.TestFailedInstruction, Text.RepeatTestOrRepairBalanceInstruction, InstructionCharacter.Error);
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
                case EccentricityState.Initialized:
                case EccentricityState.AwaitingSettingsConfirmation:
                    return !HasErrors;
                case EccentricityState.AwaitingPanEmptyConfirmation:
                case EccentricityState.AwaitingEmptyTakeoverRequest:
                case EccentricityState.AwaitingWeightTakeoverRequestCenterReference:
                case EccentricityState.AwaitingWeightTakeoverRequestCenter:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeft:
                case EccentricityState.AwaitingWeightTakeoverRequestRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRight:
                case EccentricityState.AwaitingWeightTakeoverRequestFront:
                case EccentricityState.ReadyToFinish:
                // The mass comparator's test asks for the zeroing, each weight transfer and the
                // finish of the completed test.
                case EccentricityState.AwaitingZeroing:
                case EccentricityState.AwaitingWeightTransferCenter:
                case EccentricityState.AwaitingWeightTransferLeftFront:
                case EccentricityState.AwaitingWeightTransferLeftRear:
                case EccentricityState.AwaitingWeightTransferRightRear:
                case EccentricityState.AwaitingWeightTransferRightFront:
                case EccentricityState.Finishing:
                    return true;
                default:
                    return false;
            }
        }

        public virtual bool CanReset()
        {
            return _activity.State != EccentricityState.SwitchingMode && _activity.State != EccentricityState.AwaitingApprovedModeSwitch;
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
                    case EccentricityState.Initialized:
                    case EccentricityState.AwaitingSettingsConfirmation:
                        ResetToModelValues();
                        _activity.ConfirmSettings();
                        await _activity.StartAsync();
                        break;
                    case EccentricityState.AwaitingPanEmptyConfirmation:
                    case EccentricityState.AwaitingZeroing:
                        _activity.ConfirmEmptyPan();
                        break;
                    case EccentricityState.ReadyToFinish:
                    case EccentricityState.Finishing:
                        _activity.Finish();
                        break;
                    default:
                        _activity.TakeWeight();
                        break;
                }
            });
        }

        protected override void ResetActivity()
        {
            _activity.Reset();
        }

        protected virtual void OpenSop()
        {
            MediaManager?.OpenDocument("EccentricitySopDocumentNumber");
        }

        /// <summary>
        /// A state or error change refreshes the commands and the instruction.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(EccentricityBaseActivity.State):
                case nameof(EccentricityBaseActivity.ErrorState):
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
                case nameof(BaseActivity.Result):
                    RaisePropertyChanged(nameof(Result));
                    break;
            }
        }
    }
}
