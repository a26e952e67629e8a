/*
 * Presents the QL3 pump module test activity to the view: it mirrors the activity's properties,
 * wraps its operations in commands, and turns the activity's test state into instruction text and
 * command availability. Through CanDo, the start, release-pressure and set-pressure commands are
 * enabled only in the ready, error, cancelled or completed-test states. Stop is enabled only while
 * the test waits out its time. All commands re-check when the activity's State or Instruction
 * changes. _activity_PropertyChanged forwards the activity's change notifications under this view
 * model's names, and a test state change also raises Instruction, which in turn re-evaluates the
 * commands. While preparing, Proceed advances the activity instead of finishing the task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Peripherals.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule {
    public class Ql3PumpModuleTestActivityViewModel : ChecklistActivityViewModel {
        /// <summary>
        /// Read-through properties: each value comes from the activity on every read, so the view
        /// only refreshes them when _activity_PropertyChanged raises their names.
        /// </summary>
        public Ql3PumpModuleTestState Ql3PumpModuleTestState => _activity.Ql3PumpModuleTestState;

        public IList<FixPressures> PressureSelectionList => _activity.PressureSelectionList;

        public uint ActualSystemState => _activity.ActualSystemState;

        public int ActProgressValue => _activity.ActProgressValue;

        public int TimeToWait => _activity.TimeToWait;

        /// <summary>
        /// Formatted in the current culture each time it is read.
        /// </summary>
        public string ActPressureValue => _activity.ActualPressure.ToString(CultureInfo.CurrentCulture);

        public bool IsUnderPressure => _activity.IsUnderPressure;

        public ReadOnlyObservableCollection<IQl3PumpTestStepResult> PumpTestStepResults => _activity.PumpTestStepResults;

        public DelegateCommand StartTestCommand { get; }

        public DelegateCommand StopTestCommand { get; }

        public DelegateCommand ReleasePressureCommand { get; }

        public DelegateCommand SetPressureCommand { get; }

        public DelegateCommand OpenQuantosServiceManualCommand { get; }

        private readonly Ql3PumpModuleTestActivity _activity;
        /// <summary>
        /// Used only to look up and open the service manual document.
        /// </summary>
        private IMediaManager _mediaManager;

        public Ql3PumpModuleTestActivityViewModel(Ql3PumpModuleTestActivity activity, IMediaManager mediaManager) : base(activity) {
            _activity = activity;
            _mediaManager = mediaManager;

            // Links the activity's SelectedPressure so the SelectedPressure property below reads
            // and writes it by that name.
            RegisterProperty<FixPressures>(activity, nameof(activity.SelectedPressure));
            // CanDo checks the activity's test state; observing Instruction makes that check rerun
            // whenever a test state change raises Instruction.
            StartTestCommand = new DelegateCommand(async () => await TestSequence(), CanDo)
                .ObservesProperty(() => _activity.State)
                .ObservesProperty(() => Instruction);
            ReleasePressureCommand = new DelegateCommand(async () => await ReleasePressure(), CanDo).ObservesProperty(() => _activity.State).ObservesProperty(() => Instruction);
            SetPressureCommand = new DelegateCommand(async () => await SetSelectedPressure(), CanDo).ObservesProperty(() => _activity.State).ObservesProperty(() => Instruction);
            StopTestCommand = new DelegateCommand(async () => await StopTestSequence(), CanDoStop)
                .ObservesProperty(() => _activity.State)
                .ObservesProperty(() => Instruction);
            // Has no can-execute condition, so it is always enabled; whether a manual is available
            // is exposed separately by HasOpenQuantosServiceManual.
            OpenQuantosServiceManualCommand = new DelegateCommand(OpenQuantosServiceManual);
            _activity.PropertyChanged += _activity_PropertyChanged;

        }

        /// <summary>
        /// Exceptions from the activity are caught and dropped here, so a failing operation does
        /// not escape the async command handler.
        /// </summary>
        private async Task TestSequence() {
            try {
                await _activity.TestSequence();
            }
            catch (Exception) {
            }
        }

        private async Task StopTestSequence() {
            try {
                await _activity.StopTestSequence();
            }
            catch (Exception) {
            }
        }

        private async Task ReleasePressure() {
            try {
                await _activity.ReleasePressure();
            }
            catch (Exception) {
            }
        }

        private async Task SetSelectedPressure() {
            try {
                await _activity.SetSelectedPressure();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// True for the ready state and for the states where a test run has ended (error, leakage,
        /// over-pressure, failed, passed or cancelled); false for the others, such as preparing,
        /// running, waiting, releasing or finished.
        /// </summary>
        private bool CanDo() {
            return (Ql3PumpModuleTestState == Ql3PumpModuleTestState.ReadyState)
                || Ql3PumpModuleTestState == Ql3PumpModuleTestState.ErrorState
                || Ql3PumpModuleTestState == Ql3PumpModuleTestState.LeakageErrorState
                || Ql3PumpModuleTestState == Ql3PumpModuleTestState.OverPressureState
                || Ql3PumpModuleTestState == Ql3PumpModuleTestState.TestFailedState
                || Ql3PumpModuleTestState == Ql3PumpModuleTestState.TestPassedState
                || Ql3PumpModuleTestState == Ql3PumpModuleTestState.CancelledState;
        }

        /// <summary>
        /// Stop is offered only during the countdown state.
        /// </summary>
        private bool CanDoStop() {
            return Ql3PumpModuleTestState == Ql3PumpModuleTestState.WaitTestTimeState;
        }

        /// <summary>
        /// Next while preparing, because Proceed then only advances the activity; Finish otherwise,
        /// when Proceed hands over to the base class.
        /// </summary>
        public override string ProceedLabel {
            get {
                if (_activity.Ql3PumpModuleTestState == Ql3PumpModuleTestState.InPreparationState)
                    return Text.Next;
                return Text.Finish;
            }
        }

        /// <summary>
        /// Always allowed while preparing so the user can move on after removing tube and adapter;
        /// other states use the base rule.
        /// </summary>
        public override bool CanProceed() {
            if (_activity.Ql3PumpModuleTestState == Ql3PumpModuleTestState.InPreparationState) {
                return true;
            }

            return base.CanProceed();
        }

        public override void Proceed() {
            if (_activity.Ql3PumpModuleTestState == Ql3PumpModuleTestState.InPreparationState) {
                _activity.Proceed();
            }
            else {
                base.Proceed();
            }
        }

        /// <summary>
        /// Built anew on each read from the current test state; a state without a case throws
        /// ArgumentOutOfRangeException, so a new state value needs a case here.
        /// </summary>
        public override Instruction Instruction {
            get {
                switch (_activity.Ql3PumpModuleTestState) {
                    case Ql3PumpModuleTestState.ReadyState:
                        return new Instruction(PeripheralsText.StartThePumpTest,
                                               PeripheralsText.ConfirmResultAndClickFinishToEndTheTask);

                    case Ql3PumpModuleTestState.ErrorState:
                        return new Instruction(PeripheralsText.DeviceInErrorState,
                                               PeripheralsText.ClickAnyControlToContinue, InstructionCharacter.Error);

                    case Ql3PumpModuleTestState.LeakageErrorState:
                        return new Instruction(PeripheralsText.SystemLeakage,
                            PeripheralsText.ConfirmResultAndClickFinishToEndTheTask, InstructionCharacter.Error);

                    case Ql3PumpModuleTestState.TestInRunningState:
                        return new Instruction(PeripheralsText.QL3PumpTestStarted,
                            PeripheralsText.PleaseWait);

                    case Ql3PumpModuleTestState.WaitTestTimeState:
                        return new Instruction(PeripheralsText.CountDown + " ...",
                            PeripheralsText.PleaseWait);

                    case Ql3PumpModuleTestState.CancelledState:
                        return new Instruction(PeripheralsText.QL3PumpTestCancelled,
                            PeripheralsText.ClickAnyControlToContinue, InstructionCharacter.Cancel);

                    case Ql3PumpModuleTestState.InPreparationState:
                        return new Instruction(PeripheralsText.RemoveTubeAndAdapter,
                            PeripheralsText.ClickNextInstruction);

                    // The finished state shows empty instruction text.
                    case Ql3PumpModuleTestState.FinishState:
                        return new Instruction("");

                    case Ql3PumpModuleTestState.RunningState:
                        // Two line breaks follow the text, and no second line is given.
                        return new Instruction(PeripheralsText.SetNewPressureValue + "\r\n" + "\r\n");

                    case Ql3PumpModuleTestState.OverPressureState:
                        return new Instruction(PeripheralsText.OverPressureDetected,
                            PeripheralsText.ClickAnyControlToContinue);

                    case Ql3PumpModuleTestState.TimeIsUpState:
                        return new Instruction(PeripheralsText.PressureRelease,
                            PeripheralsText.PleaseWait);

                    case Ql3PumpModuleTestState.TestFailedState:
                        return new Instruction(PeripheralsText.QL3PumpTestFailed,
                            PeripheralsText.ClickAnyControlToContinueOrFinish, InstructionCharacter.Error);

                    case Ql3PumpModuleTestState.TestPassedState:
                        return new Instruction(PeripheralsText.QL3PumpTestPassed,
                            PeripheralsText.ClickAnyControlToContinueOrFinish, InstructionCharacter.Check);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public FixPressures SelectedPressure {
            get => GetProperty<FixPressures>(nameof(SelectedPressure));
            set => SetProperty(nameof(SelectedPressure), value);
        }

        private void OpenQuantosServiceManual() {
            _mediaManager.OpenDocument("QuantosServiceManualDocumentNumber");
        }

        public bool HasOpenQuantosServiceManual => _mediaManager.IsDocumentAvailable("QuantosServiceManualDocumentNumber");

        /// <summary>
        /// The view model's property names match the activity's, so nameof on either gives the same
        /// string. A test state change also raises Instruction and ActProgressValue and
        /// re-evaluates ProceedCommand, since ProceedLabel, CanProceed and Proceed depend on that
        /// state.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(Ql3PumpModuleTestState)) {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(Ql3PumpModuleTestState));
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(ActProgressValue));
            }
            if (e.PropertyName == nameof(IsUnderPressure)) {
                RaisePropertyChanged(nameof(IsUnderPressure));
            }
            if (e.PropertyName == nameof(ActualSystemState)) {
                RaisePropertyChanged(nameof(ActualSystemState));
            }
            if (e.PropertyName == nameof(ActProgressValue)) {
                RaisePropertyChanged(nameof(ActProgressValue));
            }
            // The activity's ActualPressure change is raised as ActPressureValue, its formatted
            // form.
            if (e.PropertyName == nameof(_activity.ActualPressure)) {
                RaisePropertyChanged(nameof(ActPressureValue));
            }
            if (e.PropertyName == nameof(TimeToWait)) {
                RaisePropertyChanged(nameof(TimeToWait));
            }
        }
    }
}
