using System;
using System.Collections.Specialized;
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

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test
{
    /// <summary>
    /// View model of the sensitivity tests: the reference weight fields, the readings and the
    /// Proceed, Undo, Reset and Repeat commands, with the instruction for state and error.
    /// </summary>
    public class SensitivityTestBaseActivityViewModel : MeasurementTestBaseActivityViewModel
    {
        private readonly SensitivityTestBaseActivity _activity;

        public SensitivityTestBaseActivityViewModel(SensitivityTestBaseActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            UndoCommand = new DelegateCommand(() => _activity.Undo(), () => _activity.CanUndo());
            ResetCommand = new DelegateCommand(Reset, CanReset);
            RepeatCommand = new DelegateCommand(() => _activity.Repeat(), () => _activity.State == SensitivityState.ReadyToFinish);

            if (UnitMethods.IsSupported(DisplayUnit))
            {
                RegisterProperty<Weight, string>(_activity.Settings, nameof(SensitivityTestBaseSettings.ReferenceWeight),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit));
                RegisterProperty<Weight, string>(_activity.Settings, nameof(SensitivityTestBaseSettings.ConventionalWeight),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit));
                RegisterProperty<Weight, string>(_activity.Settings, nameof(SensitivityTestBaseSettings.Tolerance),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit, true));
            }

            _activity.PropertyChanged += (sender, e) => Activity_PropertyChanged(e);
            ((INotifyCollectionChanged)_activity.Issues).CollectionChanged += SensitivityTestBaseActivityViewModel_CollectionChanged;
        }

        public SensitivityTestBaseActivity Activity => _activity;

        public ErrorState ErrorState => _activity.ErrorState;

        public Unit DisplayUnit => _activity.Settings.MeasurementUnit;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand UndoCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand RepeatCommand { get; }

        public string ReferenceWeight
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public string ConventionalWeight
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

        /// <summary>
        /// The weight the instructions ask to place.
        /// </summary>
        protected virtual string TestWeight => ReferenceWeight;

        public string WithoutRefWeight => _activity.EmptyPanWeighing?.ToString(DisplayUnit, true);

        public string WithRefWeight => _activity.TestWeightWeighing?.ToString(DisplayUnit, true);

        public string Difference => _activity.Difference?.ToString(DisplayUnit, true);

        public string Deviation => _activity.Deviation?.ToString(DisplayUnit, true);

        public DateTime? Timestamp => _activity.Timestamp;

        public TestResult TestResult => _activity.TestResult;

        public bool CanChangeRefWeightConventional => SettingsVisible;

        public bool CanChangeToleranceWeight => SettingsVisible;

        public virtual bool SettingsVisible => _activity.State == SensitivityState.AwaitingSettingsConfirmation;

        public virtual bool MeasurementVisible => !SettingsVisible;

        public virtual bool ResultsVisible => _activity.State == SensitivityState.ReadyToFinish || _activity.State == SensitivityState.Finished;

        public virtual string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case SensitivityState.AwaitingSettingsConfirmation:
                        return Text.Start;
                    case SensitivityState.ReadyToFinish:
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
                var errorInstruction = InstructionErrorState;
                if (errorInstruction != null)
                {
                    return errorInstruction;
                }

                switch (_activity.State)
                {
                    case SensitivityState.AwaitingSettingsConfirmation:
                        return new Instruction(Text.ConfirmTestSettingsInstruction, Text.ClickStartInstruction);
                    case SensitivityState.SwitchingMode:
                    case SensitivityState.AwaitingBalanceMode:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case SensitivityState.AwaitingPanEmptyConfirmation:
                    case SensitivityState.AwaitingUnload:
                    case SensitivityState.AwaitingEmptyTakeoverRequest:
                        return new Instruction(Text.EmptyWeighingPanInstruction, Text.ConfirmWithNextInstruction);
                    case SensitivityState.AwaitingEmptyStability:
                    case SensitivityState.AwaitingLoadStability:
                        return new Instruction(Text.WaitingForStabilityInstruction, InstructionCharacter.Instrument);
                    case SensitivityState.AwaitingLoad:
                    case SensitivityState.AwaitingWeightTakeoverRequest:
                        return new Instruction(string.Format(Text.PlaceTestWeightCenterPan, TestWeight, DisplayUnit.LocaleInvariantAbbreviation()), Text.ClickNextToTakeWeightInstruction);
                    case SensitivityState.ReadyToFinish:
                        return _activity.TestResult == TestResult.Passed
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
                case SensitivityState.AwaitingSettingsConfirmation:
                    return !HasErrors;
                // The mass comparator's test asks to confirm the empty pan before zeroing.
                case SensitivityState.AwaitingPanEmptyConfirmation:
                case SensitivityState.AwaitingEmptyTakeoverRequest:
                case SensitivityState.AwaitingWeightTakeoverRequest:
                case SensitivityState.ReadyToFinish:
                    return true;
                default:
                    return false;
            }
        }

        public virtual bool CanReset()
        {
            return _activity.State != SensitivityState.SwitchingMode && _activity.State != SensitivityState.AwaitingBalanceMode;
        }

        /// <summary>
        /// Starts the run, takes the weight or finishes, as the state asks for.
        /// </summary>
        protected virtual async void Proceed()
        {
            await RunProceedStepAsync(async () =>
            {
                switch (_activity.State)
                {
                    case SensitivityState.AwaitingSettingsConfirmation:
                        ResetToModelValues();
                        _activity.ConfirmSettings(true);
                        await _activity.StartAsync();
                        break;
                    case SensitivityState.AwaitingPanEmptyConfirmation:
                        _activity.ConfirmPanEmpty();
                        break;
                    case SensitivityState.AwaitingEmptyTakeoverRequest:
                    case SensitivityState.AwaitingWeightTakeoverRequest:
                        _activity.TakeWeight();
                        break;
                    case SensitivityState.ReadyToFinish:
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
        /// A new or solved issue may block or free Proceed.
        /// </summary>
        protected void SensitivityTestBaseActivityViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        private void Activity_PropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SensitivityTestBaseActivity.State):
                case nameof(SensitivityTestBaseActivity.ErrorState):
                    ProceedCommand.RaiseCanExecuteChanged();
                    UndoCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RepeatCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged(nameof(ProceedLabel));
                    RaisePropertyChanged(nameof(SettingsVisible));
                    RaisePropertyChanged(nameof(MeasurementVisible));
                    RaisePropertyChanged(nameof(ResultsVisible));
                    RaisePropertyChanged(nameof(ErrorState));
                    break;
                case nameof(SensitivityTestBaseActivity.EmptyPanWeighing):
                    RaisePropertyChanged(nameof(WithoutRefWeight));
                    break;
                case nameof(SensitivityTestBaseActivity.TestWeightWeighing):
                    RaisePropertyChanged(nameof(WithRefWeight));
                    RaisePropertyChanged(nameof(Difference));
                    RaisePropertyChanged(nameof(Deviation));
                    RaisePropertyChanged(nameof(Timestamp));
                    RaisePropertyChanged(nameof(TestResult));
                    break;
            }
        }
    }
}
