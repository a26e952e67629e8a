/*
 * Presents PressureLeakageTestsActivity to the view: five commands start or stop the standard and
 * extended tests or reset the mechanics, each gated by the activity's ActPxManTestsState. Any
 * property change on the activity re-raises the derived properties and re-queries every command,
 * so enablement and the instruction follow the test state. The instruction is chosen from the test
 * state first, and from the checklist activity state only when the test state has no case. The two
 * system pressure values are registered as strings backed by nullable floats.
 */
using System;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    public class PressureLeakageTestsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly PressureLeakageTestsActivity _activity;

        /// <summary>
        /// Create Instance with an activity
        /// </summary>
        /// <param name="activity"></param>
        public PressureLeakageTestsActivityViewModel(PressureLeakageTestsActivity activity)
            : base(activity)
        {
            _activity = activity;

            // Start commands are enabled only in ReadyState, so neither test can start while the
            // other is running, has failed or is done.
            StartStandardTestAsyncCommand = new DelegateCommand(async () => await _activity.StartStandardTestAsync(), CanDo);
            StartExtendedTestAsyncCommand = new DelegateCommand(async () => await _activity.StartExtendedTestAsync(), CanDo);

            // Each stop command is enabled only in its own test's running state; the Started
            // states do not qualify.
            StopStandardTestAsyncCommand = new DelegateCommand(async () => await _activity.StopStandardTestAsyncAsync(), CanStopStandard);
            StopExtendedTestAsyncCommand = new DelegateCommand(async () => await _activity.StopExtendedTestAsyncAsync(), CanStopExtended);

            // Enabled in ReadyState and in either failed state, as decided by CanResetMechanics.
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanResetMechanics);

            // The string is parsed with FloatFromString, so an unparsable entry becomes null; the
            // nullable float is shown with ToString, and null gives an empty string.
            RegisterProperty<float?, string>(_activity, nameof(ActSystemPressure1), s => FloatFromString(s), i => i.ToString());
            RegisterProperty<float?, string>(_activity, nameof(ActSystemPressure2), s => FloatFromString(s), i => i.ToString());
            
            // Without this handler, Instruction and the command states would not update when the
            // activity changes.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public DelegateCommand StartStandardTestAsyncCommand { get; }

        public DelegateCommand StartExtendedTestAsyncCommand { get; }

        public DelegateCommand StopStandardTestAsyncCommand { get; }

        public DelegateCommand StopExtendedTestAsyncCommand { get; }

        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        
        /// <summary>
        /// Read straight from the activity; change notification comes from
        /// _activity_PropertyChanged.
        /// </summary>
        public PressureLeakageTestsState ActPxManTestsState => _activity.ActPxManTestsState;
       
        /// <summary>
        /// ResultsList
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

        /// <summary>
        /// Used only inside the failure instruction.
        /// </summary>
        private String DeviceMessage
        {
            get { return _activity.DeviceMessage; }
        }
        /// <summary>
        /// Current state of the Activity
        /// </summary>
        public ChecklistActivityState ActActivityState => _activity.State;

        /// <summary>
        /// Error Display
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        /// <summary>
        /// The results at the system pressure sensor 1.
        /// </summary>
        public string ActSystemPressure1
        {
            get { return GetProperty<string>(nameof(ActSystemPressure1)); }
            set { SetProperty(nameof(ActSystemPressure1), value); }
        }

        /// <summary>
        /// The results at the system pressure sensor 2.
        /// </summary>
        public string ActSystemPressure2
        {
            get { return GetProperty<string>(nameof(ActSystemPressure2)); }
            set { SetProperty(nameof(ActSystemPressure2), value); }
        }
        /// <summary>
        /// The instruction to display depending on the state.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // ReadyState has no case here, so it falls through to the activity-state switch;
                // for example, ReadyState with activity state Started shows the start-button
                // instruction.
                switch (ActPxManTestsState)
                {
                    case PressureLeakageTestsState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);

                    case PressureLeakageTestsState.StandardTestFailedState:
                    case PressureLeakageTestsState.ExtendedTestFailedState:
                        // The carriage return and the escaped quotes put the device message, in
                        // quotes, on its own line after the label.
                        return new Instruction(InMotionText.MessageFromDevice +  "\r\"" + DeviceMessage  + "\"", InMotionText.ClickResetMechanicsToContinue, InstructionCharacter.Problem);

                    case PressureLeakageTestsState.StandardTestStartedState:
                    case PressureLeakageTestsState.StandardTestRunningState:
                        return new Instruction(InMotionText.FillPumpTestIsRunning, InMotionText.PleaseWait);

                    case PressureLeakageTestsState.ExtendedTestStartedState:
                    case PressureLeakageTestsState.ExtendedTestRunningState:
                        return new Instruction(InMotionText.PressureLeakageTestIsRunning, InMotionText.PleaseWait);

                    case PressureLeakageTestsState.StandardTestStoppedState:
                    case PressureLeakageTestsState.ExtendedTestStoppedState:
                        return new Instruction(InMotionText.CancellingTest, InMotionText.PleaseWait);

                    case PressureLeakageTestsState.StandardTestDoneState:
                    case PressureLeakageTestsState.ExtendedTestDoneState:
                        return new Instruction(InMotionText.ClickFinishToEndTheTask);
                }

                switch (ActActivityState)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(InMotionText.ClickTheTestStartButton, InMotionText.ClickFinishToEndTheTask);
                }


                // Reached when the test state has no case above and the activity state is not
                // Started, ReadyToFinish or Finished.
                throw new ArgumentOutOfRangeException();
            }
        }

        #region public async Overrides
        /// <summary>
        /// Call the ProceedAsync in the activity 
        /// </summary>
        public override async void Proceed()
        {
            // The base signature is void, so callers return before the activity's Proceed
            // completes.
            await _activity.Proceed();
        }
        #endregion public async Overrides

        #region public Overrides
        /// <summary>
        ///     Returns whether the state of the activity is in a way
        ///     that the method Proceed() or ProceedLater() can be executed.
        /// </summary>
        /// <returns></returns>
        public override bool CanProceed()
        {
            // Allowed in ReadyState, in either failed state and in either done state, and only
            // while the view model reports no errors; the started, running, stopped and reset
            // states block it.
            return (ActPxManTestsState == PressureLeakageTestsState.ReadyState
                    || ActPxManTestsState == PressureLeakageTestsState.ExtendedTestFailedState
                    || ActPxManTestsState == PressureLeakageTestsState.StandardTestFailedState 
                    || ActPxManTestsState == PressureLeakageTestsState.StandardTestDoneState
                    || ActPxManTestsState == PressureLeakageTestsState.ExtendedTestDoneState                   
                    ) 
                    && !this.HasErrors;
        }
        #endregion public Overrides

        #region private Methods
        /// <summary>
        /// Parses with the current culture's float rules; null, empty or non-numeric text gives
        /// null, so "abc" yields null.
        /// </summary>
        private Nullable<float> FloatFromString(string stringValue)
        {
            float result;
            if (float.TryParse(stringValue, out result))
            {
                return result;
            }

            return null;
        }

        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // All four notifications and all six command re-queries run on every activity property
            // change, whatever the property's name.
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActPxManTestsState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
           
            ProceedCommand.RaiseCanExecuteChanged();

            StartStandardTestAsyncCommand.RaiseCanExecuteChanged();
            StartExtendedTestAsyncCommand.RaiseCanExecuteChanged();
            StopStandardTestAsyncCommand.RaiseCanExecuteChanged();
            StopExtendedTestAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Blocks the reset while a test is started, running, stopped or done, and while a reset is
        /// already in progress.
        /// </summary>
        private bool CanResetMechanics()
        {
            return (ActPxManTestsState == PressureLeakageTestsState.ReadyState
                    || ActPxManTestsState == PressureLeakageTestsState.StandardTestFailedState
                    || ActPxManTestsState == PressureLeakageTestsState.ExtendedTestFailedState                    
                    );
        }

        private bool CanDo()
        {
            return ActPxManTestsState == PressureLeakageTestsState.ReadyState;
        }

        private bool CanStopExtended()
        {
            return ActPxManTestsState == PressureLeakageTestsState.ExtendedTestRunningState;
        }

        private bool CanStopStandard()
        {
            return ActPxManTestsState == PressureLeakageTestsState.StandardTestRunningState;
        }
        #endregion private Methods
    }
}
