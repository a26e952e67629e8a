/*
 * Drives a series of component tests (oven fan, stop valve, heating tube, air pump, oven
 * temperature and gas flow) from the UI by wrapping a KfManTestsActivity, which holds the test
 * state, results, errors and readings. Each command calls one async operation on the activity and
 * is enabled only in the KfManTestsState where that step may run. The view model reads state
 * straight from the activity and learns of changes through its PropertyChanged event. Reading
 * updates are checked against a tolerance while their test runs, and any other change re-raises
 * the dependent properties and re-evaluates every command. Instruction and ProceedLabel turn the
 * current state into the text shown to the user.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.KfManTests
{
    public class KfManTestsActivityViewModel : ChecklistActivityViewModel
    {
        #region Fields

        /// <summary>
        /// The activity that owns all test state. Every pass-through property and command below
        /// reads from it or calls into it, and the constructor subscribes to its PropertyChanged.
        /// </summary>
        private readonly KfManTestsActivity _activity;
        #endregion

        #region Properties

        #region Commands

        public Prism.Commands.DelegateCommand StartOvenFanAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StopOvenFanAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StartAirPumpAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StopAirPumpAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StartStopValveAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StopStopValveAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StartHeatingTubeAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StopHeatingTubeAsyncCommand { get; }

        public Prism.Commands.DelegateCommand ResetMechanicsAsyncCommand { get; }

        public Prism.Commands.DelegateCommand RunOvenTemperatureTestAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StopOvenAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StartGasFlowTestAsyncCommand { get; }

        public Prism.Commands.DelegateCommand StopGasFlowTestAsyncCommand { get; }

        #endregion

        /// <summary>
        /// These pass-through properties keep no copy of their own. Bindings see a new value only
        /// when PropertyChanged is raised for that name, which the default branch of
        /// _activity_PropertyChanged does for most of them.
        /// </summary>
        public KfManTestsState ActKfManTestsState => _activity.ActKfManTestsState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        /// <summary>
        /// Read only to build the error instruction for the failed states.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;
        public bool HasStopValve => _activity.HasStopValve;
        public bool HasHeatingTube => _activity.HasHeatingTube;
        public bool HasAirPump => _activity.HasAirPump;

        public bool HasGasFlowTest => _activity.HasGasFlowTest;

        public ChecklistActivityState ActActivityState => _activity.State;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        /// <summary>
        /// String views of the activity's readings and targets. The constructor links each one to
        /// the activity property of the same name through RegisterProperty, and the tolerance
        /// checks in _activity_PropertyChanged set or clear errors under these names.
        /// </summary>
        public string ActOvenTemperature
        {
            get => GetProperty<string>(nameof(ActOvenTemperature));
            set => SetProperty(nameof(ActOvenTemperature), value);
        }

        public string ActGasFlowRate
        {
            get => GetProperty<string>(nameof(ActGasFlowRate));
            set => SetProperty(nameof(ActGasFlowRate), value);
        }

        public string TargetOvenTemperature
        {
            get => GetProperty<string>(nameof(TargetOvenTemperature));
            set => SetProperty(nameof(TargetOvenTemperature), value);
        }

        public string TargetFlowRate
        {
            get => GetProperty<string>(nameof(TargetFlowRate));
            set => SetProperty(nameof(TargetFlowRate), value);
        }

        #endregion

        /// <inheritdoc />
        public override Instruction Instruction
        {
            get
            {
                // The state is read once, so every case below tests the same value.
                var state = ActKfManTestsState;
                switch (state)
                {
                    case KfManTestsState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);

                    // Any failed step shows the device's own message in quotes after a carriage
                    // return. For example, a device message of Timeout becomes the
                    // MessageFromDevice text, "\r", then "Timeout" in quotes.
                    case KfManTestsState.OvenFanFailedState:
                    case KfManTestsState.StopValveFailedState:
                    case KfManTestsState.HeatingTubeFailedState:
                    case KfManTestsState.AirPumpFailedState:
                    case KfManTestsState.OvenTempTestFailedState:
                    case KfManTestsState.GasFlowTestFailedState:
                        return new Instruction(
                            InMotionText.MessageFromDevice + "\r" + "\"" + DeviceMessage + "\"",
                            InMotionText.ClickResetMechanicsToContinue, InstructionCharacter.Error);

                    case KfManTestsState.OvenFanStartedState:
                    case KfManTestsState.OvenFanRunningState:
                    case KfManTestsState.OvenFanStoppedState:
                        return new Instruction(
                            InMotionText.CheckWhetherIsFanIsActivated,
                            InMotionText.PressStopToDeactivateTheDevice);

                    case KfManTestsState.StopValveStoppedState:
                    case KfManTestsState.StopValveRunningState:
                        return new Instruction(
                            InMotionText.CheckIfYouCanNotifyTheValveActivationSound,
                            InMotionText.PressCloseToDeactivateTheDevice);

                    case KfManTestsState.HeatingTubeStartedState:
                    case KfManTestsState.HeatingTubeStoppedState:
                    case KfManTestsState.HeatingTubeRunningState:
                        return new Instruction(InMotionText.CheckIfYouCanNotifyTheTubeHeatingUp,
                            InMotionText.PressStopToDeactivateTheDevice);

                    case KfManTestsState.AirPumpRunningState:
                    case KfManTestsState.AirPumpStoppedState:
                        return new Instruction(InMotionText.CheckIfYouCanNotifyThePumpActivity,
                            InMotionText.PressStopToDeactivateTheDevice);

                    // These two started states ask the user to check the tube connections;
                    // CanProceed lets them move on, and ProceedLabel shows Next for them.
                    case KfManTestsState.StopValveStartedState:
                    case KfManTestsState.AirPumpStartedState:
                        return new Instruction(InMotionText.MakeSureThatAllTubesAreConnectedCorrectly,
                            InMotionText.ClickNextInstruction);

                    // Each done state asks the user to rate the test as passed or failed.
                    case KfManTestsState.OvenFanDoneState:
                    case KfManTestsState.StopValveDoneState:
                    case KfManTestsState.HeatingTubeDoneState:
                    case KfManTestsState.AirPumpDoneState:
                    case KfManTestsState.OvenTempTestDoneState:
                    case KfManTestsState.GasFlowTestDoneState:
                        return new Instruction(InMotionText.WasTheTestSuccessfull,
                            InMotionText.SelectPassedOrFailed);

                    // A stopped oven temperature test gives the same prompt as the done states.
                    case KfManTestsState.OvenTempTestStoppedState:
                        return new Instruction(InMotionText.WasTheTestSuccessfull, InMotionText.SelectPassedOrFailed);

                    case KfManTestsState.OvenTempTestRunningState:
                        return new Instruction(InMotionText.WaitUntilActTempIsTargetTemp,
                            InMotionText.PressStopToDeactivateTheDevice);

                    case KfManTestsState.GasFlowTestRunningState:
                    case KfManTestsState.GasFlowTestStoppedState:
                        return new Instruction(InMotionText.WaitUntilActGasFlowIsTargetGasFlow,
                            InMotionText.PressStopToDeactivateTheDevice);

                    // States with no case above, such as ReadyState, fall back to an instruction
                    // chosen from the checklist activity's own state.
                    default:
                        switch (ActActivityState)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ClickTheStartButton,
                                    InMotionText.ClickFinishToEndTheTask);

                            // Reading Instruction throws ArgumentOutOfRangeException whenever the
                            // test state has no case above and the checklist state is not Started,
                            // ReadyToFinish or Finished.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        /// <inheritdoc />
        public KfManTestsActivityViewModel(KfManTestsActivity activity) :
            base(activity)
        {
            _activity = activity;

            // Each async lambda is taken as a plain Action, so Execute returns at the first await
            // and the activity call finishes later. Every component start command shares CanDo,
            // while each stop command is enabled only in its matching running state.
            StartOvenFanAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StartKfOvenFanAsync(); }, () => CanDo());
            StopOvenFanAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StopKfOvenFanAsync(); }, () => CanOvenFanStop());
            StartAirPumpAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StartAirPumpAsync(); }, () => CanDo());
            StopAirPumpAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StopAirPumpAsync(); }, () => CanStopAirPump());
            StartStopValveAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StartKfStopValveAsync(); }, () => CanDo());
            StopStopValveAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StopKfStopValveAsync(); }, () => CanStopStopValve());
            StartHeatingTubeAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StartKfHeatingTubeAsync(); }, () => CanDo());
            StopHeatingTubeAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StopKfHeatingTubeAsync(); }, () => CanStopHeatingTube());
            // Reset is allowed from ReadyState and from each of the six failed states. It ignores
            // HasErrors, so a failed step can be reset even while a tolerance error is set.
            ResetMechanicsAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.ResetMechanicsAsync(); }, () => CanResetMechanics());
            RunOvenTemperatureTestAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.RunOvenTemperatureTestAsync(); }, () => CanOvenTemperatureTestStart());
            StopOvenAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StopOvenAsync(); }, () => CanOvenBeStopped());
            StartGasFlowTestAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.RunGasFlowTestAsync(); }, () => CanGasFlowTestBeStart());
            StopGasFlowTestAsyncCommand = new Prism.Commands.DelegateCommand(async () => { await _activity.StopGasFlowTestAsync(); }, () => CanGasFlowTestBeStopped());

            // Subscribing happens after all commands exist because the handler calls
            // RaiseCanExecuteChanged on every one of them.
            _activity.PropertyChanged += _activity_PropertyChanged;
            // For each value, the first converter turns text into float? through FloatFromString,
            // and the second formats a float? with ToString, which yields an empty string when
            // there is no value.
            RegisterProperty<float?, string>(_activity, nameof(TargetOvenTemperature), data => FloatFromString(data), data => data.ToString());
            RegisterProperty<float?, string>(_activity, nameof(TargetFlowRate), data => FloatFromString(data), data => data.ToString());
            RegisterProperty<float?, string>(_activity, nameof(ActOvenTemperature), data => FloatFromString(data), data => data.ToString());
            RegisterProperty<float?, string>(_activity, nameof(ActGasFlowRate), data => FloatFromString(data), data => data.ToString());
        }

        /// <summary>
        /// Returns null for any text that float.TryParse rejects, including null or empty input;
        /// for example, "abc" gives null. Parsing follows the current culture, so "12,5" reads as
        /// 12.5 only where the comma is the decimal separator.
        /// </summary>
        private float? FloatFromString(string stringValue)
        {
            if (float.TryParse(stringValue, out var floatValue))
                return floatValue;

            return null;
        }

        /// <summary>
        /// Routes activity changes by name: the two live readings get only tolerance checks, and
        /// every other property name refreshes the whole view. The nameof values are plain strings,
        /// so they match activity properties of the same name.
        /// </summary>
        void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ActOvenTemperature):
                    // The check applies only while the oven temperature test runs. In any other
                    // state a leftover error is cleared so it stops blocking the commands that
                    // test HasErrors.
                    if (ActKfManTestsState == KfManTestsState.OvenTempTestRunningState)
                    {
                        // The allowed band is target plus or minus 3. For a target of 180,
                        // readings of 176.9 (below 177) and 183.5 (above 183) are flagged, while
                        // 177 and 183 exactly are accepted.
                        if (_activity.ActOvenTemperature < _activity.TargetOvenTemperature - 3 ||
                            _activity.ActOvenTemperature > _activity.TargetOvenTemperature + 3)
                            SetError(nameof(ActOvenTemperature), InMotionText.PlusMinus3Grad);
                        else
                            ClearError(nameof(ActOvenTemperature));
                    }
                    else
                    {
                        ClearError(nameof(ActOvenTemperature));
                    }

                    break;
                // Gas flow follows the same pattern with a band of plus or minus 5, checked only
                // in GasFlowTestRunningState.
                case nameof(ActGasFlowRate):
                    if (ActKfManTestsState == KfManTestsState.GasFlowTestRunningState)
                    {
                        // For a target of 100, readings from 95 through 105 inclusive are
                        // accepted, and 94.9 or 105.1 are flagged.
                        if (_activity.ActGasFlowRate < _activity.TargetFlowRate - 5 ||
                            _activity.ActGasFlowRate > _activity.TargetFlowRate + 5)
                            SetError(nameof(ActGasFlowRate),
                                InMotionText.PlusMinus5MlMin);
                        else
                            ClearError(nameof(ActGasFlowRate));
                    }
                    else
                    {
                        ClearError(nameof(ActGasFlowRate));
                    }

                    break;
                // Neither tolerance branch reaches here, so a changed error state alone does not
                // re-evaluate the commands; they update on the next change of any other activity
                // property.
                default:
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged(nameof(ActKfManTestsState));
                    RaisePropertyChanged(nameof(ResultsList));
                    RaisePropertyChanged(nameof(ProceedLabel));
                    RaisePropertyChanged(nameof(HasHeatingTube));
                    RaisePropertyChanged(nameof(HasStopValve));
                    RaisePropertyChanged(nameof(HasAirPump));
                    RaisePropertyChanged(nameof(ActOvenTemperature));
                    RaisePropertyChanged(nameof(ActGasFlowRate));
                    RaisePropertyChanged(nameof(Checklist));

                    // Each CanExecute reads ActKfManTestsState and HasErrors live, so this refresh
                    // is what enables or disables the buttons after a state change.
                    ProceedCommand.RaiseCanExecuteChanged();
                    StartOvenFanAsyncCommand.RaiseCanExecuteChanged();
                    StopOvenFanAsyncCommand.RaiseCanExecuteChanged();
                    StartAirPumpAsyncCommand.RaiseCanExecuteChanged();
                    StopAirPumpAsyncCommand.RaiseCanExecuteChanged();
                    StartStopValveAsyncCommand.RaiseCanExecuteChanged();
                    StopStopValveAsyncCommand.RaiseCanExecuteChanged();
                    StartHeatingTubeAsyncCommand.RaiseCanExecuteChanged();
                    StopHeatingTubeAsyncCommand.RaiseCanExecuteChanged();
                    ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
                    RunOvenTemperatureTestAsyncCommand.RaiseCanExecuteChanged();
                    StopOvenAsyncCommand.RaiseCanExecuteChanged();
                    StartGasFlowTestAsyncCommand.RaiseCanExecuteChanged();
                    StopGasFlowTestAsyncCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        /// <summary>
        /// Stop guards check only the matching running state and ignore HasErrors, so a running
        /// device can still be stopped while a reading is out of tolerance.
        /// </summary>
        private bool CanOvenFanStop() => ActKfManTestsState == KfManTestsState.OvenFanRunningState;

        private bool CanGasFlowTestBeStopped()
        {
            return ActKfManTestsState == KfManTestsState.GasFlowTestRunningState;
        }

        /// <summary>
        /// The two measured tests start from ReadyState, like the component tests, and are blocked
        /// while any error is set.
        /// </summary>
        private bool CanGasFlowTestBeStart() =>
            ActKfManTestsState == KfManTestsState.ReadyState && !HasErrors;

        private bool CanStopAirPump() => ActKfManTestsState == KfManTestsState.AirPumpRunningState;

        private bool CanStopStopValve() => ActKfManTestsState == KfManTestsState.StopValveRunningState;

        private bool CanStopHeatingTube() => ActKfManTestsState == KfManTestsState.HeatingTubeRunningState;

        /// <summary>
        /// Lists ReadyState and every failed state shown in Instruction; a failed state missing
        /// here would leave the user unable to reset from it.
        /// </summary>
        private bool CanResetMechanics() => ActKfManTestsState == KfManTestsState.ReadyState ||
                                            ActKfManTestsState == KfManTestsState.OvenFanFailedState ||
                                            ActKfManTestsState == KfManTestsState.HeatingTubeFailedState ||
                                            ActKfManTestsState == KfManTestsState.StopValveFailedState ||
                                            ActKfManTestsState == KfManTestsState.AirPumpFailedState ||
                                            ActKfManTestsState == KfManTestsState.OvenTempTestFailedState ||
                                            ActKfManTestsState == KfManTestsState.GasFlowTestFailedState;

        private bool CanOvenTemperatureTestStart() =>
            ActKfManTestsState == KfManTestsState.ReadyState && !HasErrors;

        private bool CanOvenBeStopped() =>
            ActKfManTestsState == KfManTestsState.OvenTempTestRunningState;

        /// <summary>
        /// Shared guard for every component start command: the activity is in ReadyState and no
        /// error is set.
        /// </summary>
        private bool CanDo() =>
            ActKfManTestsState == KfManTestsState.ReadyState && !HasErrors;

        /// <inheritdoc />
        public override async void Proceed()
        {
            // The base declares Proceed as void, so this override is async void and its caller
            // does not wait for the activity's Proceed to finish.
            await _activity.Proceed();
        }

        /// <inheritdoc />
        public override bool CanProceed()
        {
            // Proceeding is allowed from ReadyState, the air pump, heating tube and stop valve
            // started states, the oven fan done state and the failed states other than the oven
            // temperature test, and only while no error is set.
            return (ActKfManTestsState == KfManTestsState.ReadyState ||
                    ActKfManTestsState == KfManTestsState.AirPumpStartedState ||
                    ActKfManTestsState == KfManTestsState.HeatingTubeStartedState ||
                    ActKfManTestsState == KfManTestsState.StopValveStartedState ||
                    ActKfManTestsState == KfManTestsState.OvenFanDoneState ||
                    ActKfManTestsState == KfManTestsState.AirPumpFailedState ||
                    ActKfManTestsState == KfManTestsState.HeatingTubeFailedState ||
                    ActKfManTestsState == KfManTestsState.StopValveFailedState ||
                    ActKfManTestsState == KfManTestsState.OvenFanFailedState ||
                    ActKfManTestsState == KfManTestsState.GasFlowTestFailedState) &&
                   !HasErrors;
        }

        /// <inheritdoc />
        public override string ProceedLabel
        {
            get
            {
                // The two started states that ask the user to check the tubes show Next instead of
                // the base label.
                if (ActKfManTestsState == KfManTestsState.AirPumpStartedState ||
                    ActKfManTestsState == KfManTestsState.StopValveStartedState)
                    return Lars3.Properties.Text.Next;

                return base.ProceedLabel;
            }
        }
    }
}
