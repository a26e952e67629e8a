/*
 * Turns the state of a stirrer test activity into what the checklist screen shows and what the
 * user can trigger. Every displayed property reads through to the wrapped activity, so the view
 * model holds no test state of its own. It only re-raises change notifications when the activity
 * or the validation errors change. The Instruction and ProceedLabel getters map the current
 * StirrersTestState to prompt text, and CanDo and CanProceed gate the commands on that same state
 * and on HasErrors. Running a stirrer test takes two steps: a start command moves the activity
 * into a started state, and Proceed continues from there.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Stirrers
{
    /// <summary>
    /// View model for the stirrer test step; it must be built with the activity it displays, since
    /// every property reads from it.
    /// </summary>
    public class StirrersTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly StirrersTestActivity _activity = null;
        
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand StartStirrer1TestAsyncCommand { get; }
        public DelegateCommand StartStirrer2TestAsyncCommand { get; }
        public DelegateCommand StartStirrer3TestAsyncCommand { get; }
        public DelegateCommand StartStirrer4TestAsyncCommand { get; }
        public DelegateCommand StartStirrer5TestAsyncCommand { get; }
        public DelegateCommand StartStirrer6TestAsyncCommand { get; }
        /// <summary>
        /// These are read-through properties whose values change only when the activity changes,
        /// which is why _activity_PropertyChanged re-raises them.
        /// </summary>
        public StirrersTestState ActStirrersTestState => _activity.ActStirrersTestState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        public uint FunctionOptionCounter => _activity.FunctionOptionCounter;
        
        /// <summary>
        /// Device text that is shown inside the warning instruction of the failed state.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;
        public ObservableCollection<StirrerTestResult> StirrerTestResults => _activity.StirrerTestResults;
        
        /// <summary>
        /// Chooses the prompt from the test state first, and falls back to the checklist state only
        /// when no test state case matches.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // A single space is the default slot text, so the format string always receives
                // its second argument even when no slot words are used.
                var slotDescriptionPartLow = " ";
                var slotDescriptionPartUp = " ";
                // Only a counter value of exactly 2 adds the lower and upper slot words; a value
                // of 1 or 3, for example, leaves both as a single space.
                if (FunctionOptionCounter == 2)
                {
                    slotDescriptionPartLow = $" {InMotionText.LowerSlot} ";
                    slotDescriptionPartUp = $" {InMotionText.UpperSlot} ";
                }
                
                switch (ActStirrersTestState)
                {
                    case StirrersTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    // The failed state shows the device's own message as a warning, and both CanDo
                    // and CanProceed accept this state so the user can go on from it.
                    case StirrersTestState.StirrerTestFailedState:
                        return new Instruction($"{InMotionText.MessageFromDevice}\r\"{DeviceMessage}\"", InMotionText.ClickAnyControlToContinue, InstructionCharacter.Warning);
                    case StirrersTestState.StirrerTestRunningState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                    case StirrersTestState.Stirrer1TestStartedState:
                    {
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToStirrer, "1"," "), InMotionText.ClickNextToStartTheTest);
                    }
                    case StirrersTestState.Stirrer2TestStartedState:
                    {
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToStirrer, "2"," "), InMotionText.ClickNextToStartTheTest);
                    }
                    case StirrersTestState.Stirrer3TestStartedState:
                    {
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToStirrer, "3", slotDescriptionPartLow), InMotionText.ClickNextToStartTheTest);
                    }
                    case StirrersTestState.Stirrer4TestStartedState:
                    {
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToStirrer, "4", slotDescriptionPartLow), InMotionText.ClickNextToStartTheTest);
                    }
                    // States 5 and 6 prompt for stirrers 3 and 4 again but with the upper slot
                    // text, while states 3 and 4 use the lower slot text.
                    case StirrersTestState.Stirrer5TestStartedState:
                    {
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToStirrer, "3", slotDescriptionPartUp), InMotionText.ClickNextToStartTheTest);
                    }
                    case StirrersTestState.Stirrer6TestStartedState:
                    {
                        return new Instruction(string.Format(InMotionText.ConnectServiceTestBoxToStirrer, "4", slotDescriptionPartUp), InMotionText.ClickNextToStartTheTest);
                    }
                    // Any test state without its own case, such as ReadyState, lands here and is
                    // judged by the checklist state instead.
                    default:
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                        }

                        // This is reached when the checklist state is none of the three listed
                        // above, so reading Instruction then throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// The commands are created here so each one shares the CanDo gate, and the handlers are
        /// attached last so notifications only start once all the commands exist.
        /// </summary>
        public StirrersTestActivityViewModel(StirrersTestActivity activity) : base(activity)
        {
            _activity = activity;

            // Each command only forwards to the matching activity method, whose results land in
            // the activity's state and collections and reach the view through the PropertyChanged
            // handler.
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => { await _activity.ResetMechanicsAsync(); }, CanDo);
            StartStirrer1TestAsyncCommand = new DelegateCommand(async () => { await _activity.StartStirrer1TestAsync(); }, CanDo);
            StartStirrer2TestAsyncCommand = new DelegateCommand(async () => { await _activity.StartStirrer2TestAsync(); }, CanDo);
            StartStirrer3TestAsyncCommand = new DelegateCommand(async () => { await _activity.StartStirrer3TestAsync(); }, CanDo);
            StartStirrer4TestAsyncCommand = new DelegateCommand(async () => { await _activity.StartStirrer4TestAsync(); }, CanDo);
            StartStirrer5TestAsyncCommand = new DelegateCommand(async () => { await _activity.StartStirrer5TestAsync(); }, CanDo);
            StartStirrer6TestAsyncCommand = new DelegateCommand(async () => { await _activity.StartStirrer6TestAsync(); }, CanDo);
            
            _activity.PropertyChanged += _activity_PropertyChanged;
            // Changes to validation errors also feed CanDo and CanProceed through HasErrors, so
            // they need the same refresh.
            ErrorsChanged += ViewModelErrorsChanged;
        }
        
        /// <summary>
        /// Refreshes everything derived from the activity on any property change, whatever
        /// e.PropertyName says, because the view model does not track which of its read-through
        /// values depend on which activity property.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActStirrersTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            
            // Prism's DelegateCommand does not re-query CanExecute by itself, so without these
            // calls the buttons would keep the enabled state from the last query.
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer1TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer2TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer3TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer4TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer5TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer6TestAsyncCommand.RaiseCanExecuteChanged();
        }
        private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActStirrersTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer1TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer2TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer3TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer4TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer5TestAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer6TestAsyncCommand.RaiseCanExecuteChanged();
        }
            
        /// <summary>
        /// Enables the start and reset commands only while the test is idle or has failed and there
        /// are no validation errors, so they stay disabled during a reset, a run or a started
        /// state.
        /// </summary>
        private bool CanDo() => (ActStirrersTestState == StirrersTestState.ReadyState 
            || ActStirrersTestState == StirrersTestState.StirrerTestFailedState) && !HasErrors;
        
        /// <summary>
        /// Shows the Next text only while a stirrer test has been started and is waiting for the
        /// user; every other state keeps the base label.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if (ActStirrersTestState == StirrersTestState.Stirrer1TestStartedState        
                    || ActStirrersTestState == StirrersTestState.Stirrer2TestStartedState        
                    || ActStirrersTestState == StirrersTestState.Stirrer3TestStartedState        
                    || ActStirrersTestState == StirrersTestState.Stirrer4TestStartedState        
                    || ActStirrersTestState == StirrersTestState.Stirrer5TestStartedState        
                    || ActStirrersTestState == StirrersTestState.Stirrer6TestStartedState)
                {
                    return Text.Next;
                }
                
                return base.ProceedLabel;
            }
        }
        /// <summary>
        /// Hands the proceed step to the activity and awaits it, leaving the activity to decide
        /// what proceeding means in its current state.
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
        /// This check is wider than CanDo because it also allows the six started states, so after a
        /// start command the user can press Next to run the test, while the running and resetting
        /// states still disable it.
        /// </summary>
        public override bool CanProceed()
        {
            return (
                ActStirrersTestState == StirrersTestState.ReadyState
                || ActStirrersTestState == StirrersTestState.StirrerTestFailedState
                || ActStirrersTestState == StirrersTestState.Stirrer1TestStartedState        
                || ActStirrersTestState == StirrersTestState.Stirrer2TestStartedState        
                || ActStirrersTestState == StirrersTestState.Stirrer3TestStartedState        
                || ActStirrersTestState == StirrersTestState.Stirrer4TestStartedState        
                || ActStirrersTestState == StirrersTestState.Stirrer5TestStartedState        
                || ActStirrersTestState == StirrersTestState.Stirrer6TestStartedState        
            ) && !HasErrors;
        }
    }
}
