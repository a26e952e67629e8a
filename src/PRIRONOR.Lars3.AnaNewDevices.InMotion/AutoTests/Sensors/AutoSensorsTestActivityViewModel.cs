/*
 * Presents the automatic sensor test of an InMotion device to the checklist UI by wrapping an
 * AutoSensorsTestActivity, which holds the test state, results, errors and hardware flags that the
 * properties here forward unchanged. Test buttons run the activity's async test methods through
 * DelegateCommands, and the shared Proceed button calls the activity's Proceed. Whenever the
 * activity raises PropertyChanged, the view model re-raises every forwarded property and
 * re-queries every command, so UI state is pulled from the activity on each change rather than
 * cached here. Which commands are enabled, and what Instruction and ProceedLabel show, depends on
 * ActAutoSensorsTestState plus HasErrors and a few hardware flags.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Sensors
{
    public class AutoSensorsTestActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The activity this view model reads from and drives; set once in the constructor, and the
        /// same object is passed to the base class.
        /// </summary>
        private readonly AutoSensorsTestActivity _activity;
        

        /// <summary>
        /// Each of these seven commands starts one activity method and shares CanDo as its enable
        /// check, so they are enabled only in ReadyState, MountRackState or a failed state, and
        /// never while HasErrors is true.
        /// </summary>
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand RunRackDetectionTestAsyncCommand { get; }
        public DelegateCommand RunBeakerDetectionTestAAsyncCommand { get; }
        public DelegateCommand RunBeakerDetectionTestBAsyncCommand { get; }
        public DelegateCommand StartSmartSensorTestAAsyncCommand { get; }
        public DelegateCommand StartSmartSensorTestBAsyncCommand { get; }
        public DelegateCommand StartSafetyCoverTestAsyncCommand { get; }

        /// <summary>
        /// Each getter reads the activity on every call, so bindings see new values only after
        /// _activity_PropertyChanged or ViewModelErrorsChanged re-raises them.
        /// </summary>
        public AutoSensorsTestState ActAutoSensorsTestState => _activity.ActAutoSensorsTestState;

        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        public bool HasTowerA => _activity.HasTowerA;
        public bool HasTowerB => _activity.HasTowerB;
        public bool HasArmA => _activity.HasArmA;
        public bool HasArmB => _activity.HasArmB;
        public bool HasRackDrive => _activity.HasRackDrive;
        public bool HasKfFunctionBoard => _activity.HasKfFunctionBoard;
        public bool HasPxFunctionBoard => _activity.HasPxFunctionBoard;
        public int ActProgressValue => _activity.ActProgressValue;
        public int CountBackTime => _activity.CountBackTime;
        /// <summary>
        /// Private because it is read only inside Instruction, for the failed-state message.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;


        /// <summary>
        /// Maps the current test state to the text shown to the technician. Any state without a
        /// case here reaches the default branch and throws unless the checklist activity is
        /// Finished, Failed or Canceled, or the state is ReadyState. A new AutoSensorsTestState therefore
        /// needs its own case.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                
                // Cases are matched on the test state alone; the checklist activity State is
                // consulted only in the default branch.
                switch (ActAutoSensorsTestState)
                {
                    case AutoSensorsTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    case AutoSensorsTestState.RackDetectionFailedState:
                    case AutoSensorsTestState.BeakerDetectionFailedState:
                    case AutoSensorsTestState.SmartSensorDetectionFailedState:
                    case AutoSensorsTestState.SafetyCoverDetectionTestFailedState:
                        // All four failed states share one warning: the device text goes on a new
                        // line after a carriage return and is wrapped in quotes, so a
                        // DeviceMessage of E1 gives the MessageFromDevice text, a carriage return,
                        // then "E1".
                        return new Instruction(InMotionText.MessageFromDevice + "\r" + "\"" + DeviceMessage +"\"",
                            InMotionText.ClickAnyControlToContinue, InstructionCharacter.SymbolWarning);
                    case AutoSensorsTestState.SmartSensorDetectionTestARunningState:
                        // The running states format their text with the integer 20, while the
                        // started states further down use the InMotionText.Twenty string for the
                        // same slot.
                        return new Instruction(string.Format(InMotionText.TriggerSmartSensA, 20),"");
                    case AutoSensorsTestState.SmartSensorDetectionTestBRunningState:
                        return new Instruction(string.Format(InMotionText.TriggerSmartSensB, 20),"");
                    case AutoSensorsTestState.BeakerDetectionTestAStartedState:
                        // The beaker A prompt depends on the function boards: with a Px board the
                        // rack drive decides between two beakers and a capped vial, a Kf-only
                        // board uses position One, and with neither board it falls back to the
                        // tower A position. If both boards are present, the Px branch wins.
                        if (HasKfFunctionBoard || HasPxFunctionBoard)
                        {
                            if (HasPxFunctionBoard)
                            {
                                if (HasRackDrive)
                                {
                                    return new Instruction(InMotionText.PlaceTwoBeakersAtThePositions,
                                        InMotionText.ClickNextToStartTheTest);
                                }
                                else
                                {
                                    return new Instruction(InMotionText.PlaceAVialWithACap,
                                        InMotionText.ClickNextToStartTheTest);
                                }
                            }
                            else
                            {
                                // The trailing period is appended here rather than being part of
                                // the format string.
                                return new Instruction(string.Format(InMotionText.PlaceTheBeakerAtThePosition,InMotionText.One)+".",
                                    InMotionText.ClickNextToStartTheTest);
                            }
                        }
                        else
                        {
                            return new Instruction(string.Format(InMotionText.PlaceTheBeakerAtThePosition,InMotionText.OfTowerA)+".",
                                InMotionText.ClickNextToStartTheTest);
                        }

                    case AutoSensorsTestState.BeakerDetectionTestBStartedState:
                        return new Instruction(string.Format(InMotionText.PlaceTheBeakerAtThePosition, InMotionText.OfTowerB)+".",
                            InMotionText.ClickNextToStartTheTest);
                    // These running states only ask the technician to wait; both CanDo and
                    // CanProceed are false in them, so no button is enabled until the state
                    // changes.
                    case AutoSensorsTestState.RackDetectionTestRunningState:
                    case AutoSensorsTestState.BeakerDetectionTestARunningState:
                    case AutoSensorsTestState.BeakerDetectionTestBRunningState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                    case AutoSensorsTestState.SmartSensorDetectionTestAStartedState:
                        return new Instruction(string.Format(InMotionText.CklickNextAndTriggerA,InMotionText.Twenty), "");
                    case AutoSensorsTestState.SmartSensorDetectionTestBStartedState:
                        return new Instruction(string.Format(InMotionText.CklickNextAndTriggerB, InMotionText.Twenty), "");
                    // Besides ReadyState, MountRackState is the only state that is not a failed
                    // state in which CanDo enables the test buttons.
                    case AutoSensorsTestState.MountRackState:
                        return new Instruction(InMotionText.PleaseMountTheRack,InMotionText.ClickAnyControlToContinue,InstructionCharacter.Event);
                    case AutoSensorsTestState.SafetyCoverDetectionTestStartedState:
                        return new Instruction(InMotionText.RemoveTheSafetyCover,InMotionText.ClickNextToStartTheTest );
                    case AutoSensorsTestState.SafetyCoverDetectionTestRunningState:
                        // Same text as the started state, but with a single space as the second
                        // line, and ProceedLabel keeps the base label here because this running
                        // state is not in its Next list.
                        return new Instruction(InMotionText.RemoveTheSafetyCover, " ");
                    case AutoSensorsTestState.PxBeakerDetectionRemoveVialState:
                        return new Instruction(InMotionText.RemoveTheVial, InMotionText.ClickNextInstruction);
                    case AutoSensorsTestState.PxBeakerDetectionChangeVialState:
                        return new Instruction(InMotionText.ChangeTheVial, InMotionText.ClickNextInstruction);
                    default:
                        // Fallback for states without a case, including ReadyState: the checklist
                        // State is tested first, so when it is Finished, Started or ReadyToFinish
                        // the finish prompt is shown even in ReadyState; otherwise ReadyState gets
                        // the test-button prompt alone and any other state throws.
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Finished:
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                                return new Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                    }
                        if (ActAutoSensorsTestState == AutoSensorsTestState.ReadyState)
                            return new Instruction(InMotionText.ClickTheTestButton, "");
                        throw new ArgumentOutOfRangeException();
                }
                
            }
        }

        public AutoSensorsTestActivityViewModel(AutoSensorsTestActivity activity) : base(activity)
        {
            _activity = activity;
            // The async lambdas make each command's Execute return at the first await, so
            // exceptions raised after it do not pass back through the command; CanDo is re-read
            // only when RaiseCanExecuteChanged is called.
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => { await _activity.ResetMechanicsAsync(); },
                CanDo);
            RunRackDetectionTestAsyncCommand = new DelegateCommand(async () => { await _activity.RackDetectionTestAsync(); },
                CanDo);
            RunBeakerDetectionTestAAsyncCommand = new DelegateCommand(async () => { await _activity.StartBeakerDetectionATestAsync(); }, CanDo);
            RunBeakerDetectionTestBAsyncCommand = new DelegateCommand(async () => { await _activity.StartBeakerDetectionBTestAsync(); }, CanDo);
            StartSmartSensorTestAAsyncCommand = new DelegateCommand(async () => { await _activity.StartSmartSensorsDetectionATestAsync(); },
                    CanDo);
            StartSmartSensorTestBAsyncCommand = new DelegateCommand(async () => { await _activity.StartSmartSensorsDetectionBTestAsync(); },
                CanDo);
            StartSafetyCoverTestAsyncCommand = new DelegateCommand(async () => { await _activity.StartSafetyCoverDetectionTest(); },
                CanDo);
            // This subscription is what keeps every forwarded property and command current.
            // ErrorsChanged comes from the base class and is routed here so that changes to
            // HasErrors re-enable or disable the commands.
            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += ViewModelErrorsChanged;
        }

        /// <summary>
        /// Re-raises on any activity change regardless of e.PropertyName, so a newly forwarded
        /// property must also be added to this list or its binding will not refresh.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActAutoSensorsTestState));
            RaisePropertyChanged(nameof(ResultsList));

            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(ActProgressValue));
            RaisePropertyChanged(nameof(CountBackTime));

            RaisePropertyChanged(nameof(HasArmA));
            RaisePropertyChanged(nameof(HasArmB));
            RaisePropertyChanged(nameof(HasTowerA));
            RaisePropertyChanged(nameof(HasTowerB));
            RaisePropertyChanged(nameof(HasRackDrive));
            RaisePropertyChanged(nameof(HasPxFunctionBoard));
            RaisePropertyChanged(nameof(HasKfFunctionBoard));

            // ProceedCommand comes from the base class; it is refreshed together with the seven
            // test commands because CanProceed and CanDo both depend on the test state.
            ProceedCommand.RaiseCanExecuteChanged();
            RunRackDetectionTestAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            RunBeakerDetectionTestAAsyncCommand.RaiseCanExecuteChanged();
            RunBeakerDetectionTestBAsyncCommand.RaiseCanExecuteChanged();
            StartSmartSensorTestAAsyncCommand.RaiseCanExecuteChanged();
            StartSmartSensorTestBAsyncCommand.RaiseCanExecuteChanged();
            StartSafetyCoverTestAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs when the base class's validation errors change and re-raises the same set as the
        /// activity handler except CountBackTime, HasRackDrive and the safety cover command, which
        /// refresh only on the next activity change.
        /// </summary>
        private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActAutoSensorsTestState));
            RaisePropertyChanged(nameof(ResultsList));

            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(ActProgressValue));

            RaisePropertyChanged(nameof(HasArmA));
            RaisePropertyChanged(nameof(HasArmB));
            RaisePropertyChanged(nameof(HasTowerA));
            RaisePropertyChanged(nameof(HasTowerB));
            RaisePropertyChanged(nameof(HasPxFunctionBoard));
            RaisePropertyChanged(nameof(HasKfFunctionBoard));

            ProceedCommand.RaiseCanExecuteChanged();
            RunRackDetectionTestAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            RunBeakerDetectionTestAAsyncCommand.RaiseCanExecuteChanged();
            RunBeakerDetectionTestBAsyncCommand.RaiseCanExecuteChanged();
            StartSmartSensorTestAAsyncCommand.RaiseCanExecuteChanged();
            StartSmartSensorTestBAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enables the test buttons only in ReadyState, MountRackState or one of the four failed
        /// states, and never while HasErrors is true; started, running and reset states disable
        /// them during a test sequence.
        /// </summary>
        private bool CanDo()
        {
            return (ActAutoSensorsTestState == AutoSensorsTestState.ReadyState || ActAutoSensorsTestState == AutoSensorsTestState.RackDetectionFailedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionFailedState || ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionFailedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.SafetyCoverDetectionTestFailedState||
                    ActAutoSensorsTestState == AutoSensorsTestState.MountRackState)
                   && !HasErrors;
        }

        public override string ProceedLabel
        {
            get
            {
                // States that wait for the technician before a step starts show Next on the
                // Proceed button; every other state keeps the base label.
                if (ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionTestAStartedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionTestBStartedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionTestAStartedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionTestBStartedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.SafetyCoverDetectionTestStartedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.PxBeakerDetectionRemoveVialState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.PxBeakerDetectionChangeVialState)
                {
                    return Text.Next;
                }
                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// The method is async void to match the base override, so the caller cannot await it, and
        /// any exception from the activity's Proceed is caught and discarded, so nothing propagates
        /// from here to the caller or the UI thread.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Accepts every CanDo state plus all the started and Px vial states that show Next in
        /// ProceedLabel, again only while HasErrors is false; the running states and
        /// ResetMechanicsState leave Proceed disabled.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActAutoSensorsTestState == AutoSensorsTestState.ReadyState || ActAutoSensorsTestState == AutoSensorsTestState.RackDetectionFailedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionFailedState || ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionFailedState ||
                    ActAutoSensorsTestState == AutoSensorsTestState.MountRackState|| ActAutoSensorsTestState== AutoSensorsTestState.SmartSensorDetectionTestAStartedState||
                    ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionTestBStartedState||ActAutoSensorsTestState== AutoSensorsTestState.BeakerDetectionTestAStartedState||
                    ActAutoSensorsTestState == AutoSensorsTestState.SafetyCoverDetectionTestFailedState || ActAutoSensorsTestState == AutoSensorsTestState.SafetyCoverDetectionTestStartedState||
                    ActAutoSensorsTestState == AutoSensorsTestState.PxBeakerDetectionRemoveVialState || ActAutoSensorsTestState == AutoSensorsTestState.PxBeakerDetectionChangeVialState||
                    ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionTestBStartedState)
                   && !HasErrors;
        }
    }
}
