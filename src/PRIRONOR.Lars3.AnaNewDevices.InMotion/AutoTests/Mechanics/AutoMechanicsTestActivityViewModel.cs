/*
 * Presents an AutoMechanicsTestActivity to the view: it exposes the activity's state, results,
 * errors and hardware flags, and wraps its test operations in commands. Any property change on the
 * activity makes this model re-raise its own properties and re-check all commands. The Instruction
 * text is chosen from the mechanics state first and from the checklist state only when no
 * mechanics case matches. Commands and Proceed are allowed only in the ready, failed, done and
 * remove-rack states.
 */
using System;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using Prism.Commands;
using PRIRONOR.Lars3.Style.Controls;
using System.ComponentModel;


namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    public class AutoMechanicsTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly AutoMechanicsTestActivity _activity;

        #region Public Properties

        public DelegateCommand RunRackTestAsyncCommand { get; }
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand RunTowerTestAAsyncCommand { get; }
        public DelegateCommand RunTowerTestBAsyncCommand { get; }
        public DelegateCommand RunArmTestAAsyncCommand { get; }
        public DelegateCommand RunArmTestBAsyncCommand { get; }

        public AutoMechanicsTestState ActAutoMechanicsTestState => _activity.ActAutoMechanicsTestState;
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        public bool HasTowerA => _activity.HasTowerA;
        public bool HasTowerB => _activity.HasTowerB;
        public bool HasArmA => _activity.HasArmA;
        public bool HasArmB => _activity.HasArmB;
        public bool HasRack => _activity.HasRack;
        /// <summary>
        /// Read only by Instruction to quote the device's message in failed states.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;
        


        #endregion

        /// <summary>
        /// The switches are checked in order: reset, failed, running, rack done, remove rack. A
        /// state with none of these, such as ReadyState, falls through to the activity's checklist
        /// state.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                switch (ActAutoMechanicsTestState)
                {
                    case AutoMechanicsTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                }

                switch (ActAutoMechanicsTestState)
                {
                    case AutoMechanicsTestState.TowerATestFailedState:
                    case AutoMechanicsTestState.TowerBTestFailedState:
                    case AutoMechanicsTestState.ArmATestFailedState:
                    case AutoMechanicsTestState.ArmBTestFailedState:
                    case AutoMechanicsTestState.RackTestFailedState:
                        // For a failed state with DeviceMessage "Jam", the title is the
                        // device-message label, a carriage return, then "Jam" in quotes.
                        return new Instruction(
                            InMotionText.MessageFromDevice + "\r" + "\"" + DeviceMessage + "\"",
                            InMotionText.ClickAnyControlToContinue, InstructionCharacter.Exclamation);
                }

                switch (ActAutoMechanicsTestState)
                {
                    case AutoMechanicsTestState.TowerATestRunningState:
                    case AutoMechanicsTestState.TowerBTestRunningState:
                    case AutoMechanicsTestState.ArmATestRunningState:
                    case AutoMechanicsTestState.ArmBTestRunningState:
                    case AutoMechanicsTestState.RackTestRunningState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                }

                switch (ActAutoMechanicsTestState)
                {
                    case AutoMechanicsTestState.RackTestDoneState:
                        return new Instruction(InMotionText.SelectPassedOrFailed, InMotionText.ClickAnyControlToContinue);
                }
                switch (ActAutoMechanicsTestState)
                {
                    case AutoMechanicsTestState.RemoveRackState:
                        return new Instruction(InMotionText.PleaseRemoveTheRack, InMotionText.ClickAnyControlToContinue, InstructionCharacter.Required);
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                }
                // Reached when neither the mechanics state nor the checklist state matches any
                // case above.
                throw new ArgumentOutOfRangeException();
            }
        }

        public AutoMechanicsTestActivityViewModel(AutoMechanicsTestActivity activity) : base(activity)
        {
            _activity = activity;
            // Only this command catches and discards exceptions thrown by the activity.
            ResetMechanicsAsyncCommand = new DelegateCommand(
                    async () =>
                    {
                        try
                        {
                            await _activity.ResetMechanicsAsync();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    , CanDo);
            RunRackTestAsyncCommand = new DelegateCommand(
                async () =>
                {
                    await _activity.AutoOpRackAsync();
                }
                , CanDo);

            RunTowerTestAAsyncCommand = new DelegateCommand(
                async () =>
                {
                    await _activity.AutoOpTowerAAsync();
                }
                , CanDo);
            RunTowerTestBAsyncCommand = new DelegateCommand(
                async () =>
                {
                    await _activity.AutoOpTowerBAsync();
                }
                ,CanDo);
           

            RunArmTestAAsyncCommand = new DelegateCommand(
                async () =>
                {
                    await _activity.AutoOpArmAAsync();
                }
                ,CanDo);
            RunArmTestBAsyncCommand = new DelegateCommand(
                async () =>
                {
                    await _activity.AutoOpArmBAsync();
                }
                , CanDo);

            // A single handler keeps every derived property and command state in step with the
            // activity, whatever property changed.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActAutoMechanicsTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(HasArmA));
            RaisePropertyChanged(nameof(HasArmB));
            RaisePropertyChanged(nameof(HasTowerA));
            RaisePropertyChanged(nameof(HasTowerB));
            RaisePropertyChanged(nameof(HasRack));
            // Re-evaluates Proceed and every test command against the new state, so buttons are
            // disabled while a test or reset is running.
            ProceedCommand.RaiseCanExecuteChanged();

            RunRackTestAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            RunTowerTestAAsyncCommand.RaiseCanExecuteChanged();
            RunTowerTestBAsyncCommand.RaiseCanExecuteChanged();
            RunArmTestAAsyncCommand.RaiseCanExecuteChanged();
            RunArmTestBAsyncCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Allows the commands when no test or reset is running: ready, any failed state, rack done
        /// or remove rack.
        /// </summary>
        private bool CanDo()
        {
            return ActAutoMechanicsTestState == AutoMechanicsTestState.ReadyState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.RackTestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.TowerATestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.TowerBTestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.ArmATestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.ArmBTestFailedState
                || ActAutoMechanicsTestState == AutoMechanicsTestState.RemoveRackState
                || ActAutoMechanicsTestState == AutoMechanicsTestState.RackTestDoneState;
        }

        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// Uses the same states as CanDo, and also requires that the model has no errors.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActAutoMechanicsTestState == AutoMechanicsTestState.ReadyState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.RackTestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.TowerATestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.TowerBTestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.ArmATestFailedState 
                || ActAutoMechanicsTestState == AutoMechanicsTestState.ArmBTestFailedState
                || ActAutoMechanicsTestState == AutoMechanicsTestState.RackTestDoneState
                || ActAutoMechanicsTestState == AutoMechanicsTestState.RemoveRackState) && !HasErrors;
        }
    }
}
