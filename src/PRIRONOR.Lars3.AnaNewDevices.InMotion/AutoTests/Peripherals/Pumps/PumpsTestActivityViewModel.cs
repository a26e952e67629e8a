/*
 * Drives the operator screen for a pump test checklist step covering up to six pumps, with the
 * attached PumpsTestActivity holding all test state while this view model only reads it through
 * one reference. Properties pass the activity's current pump test state, result and error
 * collections, board flags and option counter straight through, and the Instruction getter maps
 * that state to the text shown to the operator. Seven commands forward reset and per-pump start
 * requests to the activity, each gated by the same state and validation check. Whenever the
 * activity reports a property change or this view model's validation errors change, every
 * dependent property and command is re-announced so the view re-reads it.
 */
using System;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps
{
    /// <summary>
    /// View model for the AM pumps functional tests.
    /// </summary>
    public class PumpsTestActivityViewModel : ChecklistActivityViewModel
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor; every property and command below reads or calls through it,
        /// so the view model keeps no copy of the test state.
        /// </summary>
        private readonly PumpsTestActivity _activity;

        #endregion

        #region Commands

        /// <summary>
        /// Sets the mechanics to a defined state.
        /// </summary>
        public DelegateCommand ResetMechanicsAsyncCommand { get; }

        /// <summary>
        /// Starts a pump test on pump 1.
        /// </summary>
        public DelegateCommand StartPump1TestAsyncCommand { get; }

        /// <summary>
        /// Starts a pump test on pump 2.
        /// </summary>
        public DelegateCommand StartPump2TestAsyncCommand { get; }

        /// <summary>
        /// Starts a pump test on pump 3.
        /// </summary>
        public DelegateCommand StartPump3TestAsyncCommand { get; }
        
        /// <summary>
        /// Starts a pump test on pump 4.
        /// </summary>
        public DelegateCommand StartPump4TestAsyncCommand { get; }
        
        /// <summary>
        /// Starts a pump test on pump 5.
        /// </summary>
        public DelegateCommand StartPump5TestAsyncCommand { get; }
        
        /// <summary>
        /// Starts a pump test on pump 6.
        /// </summary>
        public DelegateCommand StartPump6TestAsyncCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Current state of the test.
        /// </summary>
        public PumpsTestState ActPumpsTestState => _activity.ActPumpsTestState;

        /// <summary>
        /// Returns the activity's own collection instance, so additions made by the activity appear
        /// in the view without a separate notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        /// <summary>
        /// Like ResultsList, this passes the activity's collection through unchanged.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PumpTestResult> PumpTestResults => _activity.PumpTestResults;
        
        /// <summary>
        /// Indicates whether FunctionBoard1 present or not.
        /// </summary>
        public bool HasFunctionBoard1 => _activity.HasFunctionBoard1;

        /// <summary>
        /// Indicates whether FunctionBoard2 present or not.
        /// </summary>
        public bool HasFunctionBoard2 => _activity.HasFunctionBoard2;

        /// <summary>
        /// Instruction compares this to 2 to decide whether the pump 3 to 6 prompts name a lower or
        /// upper slot.
        /// </summary>
        public uint FunctionOptionCounter => _activity.FunctionOptionCounter;
        
        /// <summary>
        /// Message text received from the device.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;

        #endregion

        #region Overridden Properties

        /// <inheritdoc />
        public override Instruction Instruction
        {
            // Built fresh on each read from ActPumpsTestState, falling back to the activity's
            // checklist State for any pump state not listed.
            get
            {
                // A single space keeps the format placeholder padded when there is no slot text,
                // so the sentence reads the same with or without slots.
                string function1 = " ";
                string function2 = " ";
                // Only a counter of exactly 2 adds slot names; for 0, 1 or 3 both stay a plain
                // space.
                if (FunctionOptionCounter == 2)
                {
                    function1 = " " + InMotionText.LowerSlot + " ";
                    function2 = " " + InMotionText.UpperSlot + " ";
                }

                switch (ActPumpsTestState)
                {
                    case PumpsTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    case PumpsTestState.PumpTestFailedState:
                        // The carriage return puts the device message, wrapped in quotes, on its
                        // own line below the header, and the Failed character marks the
                        // instruction as an error.
                        return new Instruction($"{InMotionText.MessageFromDevice}\r\"{DeviceMessage}\"", InMotionText.ClickAnyControlToContinue, InstructionCharacter.Failed);
                    case PumpsTestState.PumpTestRunningState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                    case PumpsTestState.Pump1TestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToPump, "1", " "), InMotionText.ClickNextToStartTheTest);
                    case PumpsTestState.Pump2TestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToPump, "2", " "), InMotionText.ClickNextToStartTheTest);
                    case PumpsTestState.Pump3TestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToPump, "3", function1), InMotionText.ClickNextToStartTheTest);
                    case PumpsTestState.Pump4TestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToPump, "4", function1), InMotionText.ClickNextToStartTheTest);
                    case PumpsTestState.Pump5TestStartedState:
                        // Pumps 5 and 6 are shown to the operator as numbers 3 and 4 with the
                        // upper slot text, while pumps 3 and 4 get the lower slot text; for
                        // example, with a counter of 2, pump 5 reads as pump 3 plus the upper slot
                        // name.
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToPump, "3", function2), InMotionText.ClickNextToStartTheTest);
                    case PumpsTestState.Pump6TestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToPump, "4", function2), InMotionText.ClickNextToStartTheTest);

                    // Reached for ReadyState and any other pump state without its own case.
                    default:
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                            default:
                                // Any other checklist state makes the getter throw, so a view
                                // reading Instruction then sees an exception rather than text.
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PumpsTestActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The parent activity</param>
        public PumpsTestActivityViewModel(PumpsTestActivity activity) : base(activity)
        {
            // Must be stored before the PropertyChanged subscription and before any command can
            // run, since both the commands and CanDo read it.
            _activity = activity;

            // The lambdas are async void from the command's view, so the command returns at the
            // first await and does not wait for the test to finish.
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanDo);
            StartPump1TestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump1TestAsync(), CanDo);
            StartPump2TestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump2TestAsync(), CanDo);
            StartPump3TestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump3TestAsync(), CanDo);
            StartPump4TestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump4TestAsync(), CanDo);
            StartPump5TestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump5TestAsync(), CanDo);
            StartPump6TestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump6TestAsync(), CanDo);

            _activity.PropertyChanged += _activity_PropertyChanged;
            // ErrorsChanged reports this view model's own validation errors; CanDo and CanProceed
            // both depend on HasErrors, so commands must be re-queried when it changes.
            ErrorsChanged += ViewModelErrorsChanged;
        }

        #region Private Methods

        /// <summary>
        /// Does the same work as the activity handler, because a change in validation errors alters
        /// command availability just as a state change does.
        /// </summary>
        private void ViewModelErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActPumpsTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(FunctionOptionCounter));
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartPump1TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump2TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump3TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump4TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump5TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump6TestAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Ignores which property changed and re-raises the full set each time, so any activity
        /// update refreshes instruction, label and the enabled state of all commands.
        /// </summary>
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActPumpsTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(FunctionOptionCounter));
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartPump1TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump2TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump3TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump4TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump5TestAsyncCommand.RaiseCanExecuteChanged();
            StartPump6TestAsyncCommand.RaiseCanExecuteChanged();
        }

        private bool CanDo()
        {
            // The reset and pump start commands are available only while idle in ReadyState or
            // after a failure, and never while validation errors exist, so no second test can
            // start while one is running.
            return (ActPumpsTestState == PumpsTestState.ReadyState || ActPumpsTestState == PumpsTestState.PumpTestFailedState) && !HasErrors;
        }

        #endregion

        #region Overrides of ChecklistActivityViewModel

        public override string ProceedLabel
        {
            get
            {
                // The comparison with 0 matches whichever state has the underlying value zero,
                // since the literal 0 converts to any enum.
                if (ActPumpsTestState == 0 ||
                    ActPumpsTestState == PumpsTestState.Pump2TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump3TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump4TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump5TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump6TestStartedState)
                {
                    // The Next label matches the started-state instructions, which tell the
                    // operator to click Next to begin the test.
                    return global::PRIRONOR.Lars3.Properties.Text.Next;
                }
                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// Awaits the activity's Proceed; any exception it throws is caught and dropped here, so
        /// nothing is raised out of this async void method.
        /// </summary>
        public async override void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception )
            {
                //no need to do anything
            }
        }

        public override bool CanProceed()
        {
            // Allows every state that CanDo allows, plus the zero-valued state and the pump 2 to 6
            // started states, so Next stays clickable while a test is waiting to be confirmed; as
            // with CanDo, validation errors block it.
            return (ActPumpsTestState == PumpsTestState.ReadyState ||
                    ActPumpsTestState == PumpsTestState.PumpTestFailedState ||
                    ActPumpsTestState == 0 ||
                    ActPumpsTestState == PumpsTestState.Pump2TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump3TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump4TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump5TestStartedState ||
                    ActPumpsTestState == PumpsTestState.Pump6TestStartedState)
                   && !HasErrors;
        }
        
        #endregion
    }
}
