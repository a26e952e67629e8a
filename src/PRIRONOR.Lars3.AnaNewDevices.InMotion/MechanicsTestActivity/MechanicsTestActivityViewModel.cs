/*
 * Shows a mechanics test activity in the UI. It passes the activity's test state, result list,
 * error list and the presence flags for towers, arms and rack through to the view, and wraps each
 * manual operation as a Prism command. Apart from the activity reference, the view model keeps no
 * state of its own, and every getter reads through to the activity. Whenever the activity raises
 * PropertyChanged, the handler re-raises a fixed set of property names and re-queries every
 * command's predicate, so which buttons are enabled follows the current MechanicsTestState.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity
{
    public class MechanicsTestActivityViewModel : ChecklistActivityViewModel
    {

        /// <summary>
        /// The same object given to the base constructor. All state lives here, and its
        /// PropertyChanged event drives every UI refresh in this class.
        /// </summary>
        private readonly MechanicsTestActivity _activity;

        public DelegateCommand ManOpRackCcwAsyncCommand { get; }
        public DelegateCommand ManOpRackCwAsyncCommand { get; }
        public DelegateCommand StopRackAsyncCommand { get; }
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand RunTowerTestAAsyncCommand { get; }
        public DelegateCommand RunTowerTestBAsyncCommand { get; }
        public DelegateCommand RunArmTestAAsyncCommand { get; }
        public DelegateCommand RunArmTestBAsyncCommand { get; }
        public ChecklistActivityState ActActivityState => _activity.State;
        public MechanicsTestState ActMechanicsTestState => _activity.ActMechanicsTestState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        /// <summary>
        /// This is read only while building the failure Instruction, where it is quoted verbatim
        /// inside the prompt.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;

        public bool HasTowerA => _activity.HasTowerA;
        public bool HasTowerB => _activity.HasTowerB;
        public bool HasArmA => _activity.HasArmA;
        public bool HasArmB => _activity.HasArmB;
        public bool HasRack => _activity.HasRack;

        public override Instruction Instruction
        {
            get
            {
                // The mechanics state is checked first, and the checklist state is consulted only
                // when the mechanics state matches none of the listed cases. ReadyState and value
                // 0, for example, fall through to the default branch.
                switch (ActMechanicsTestState)
                {
                    case MechanicsTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    case MechanicsTestState.RackCcwFailedTestState:
                    case MechanicsTestState.RackCwFailedTestState:
                    case MechanicsTestState.TowerATestFailedState:
                    case MechanicsTestState.TowerBTestFailedState:
                    case MechanicsTestState.ArmATestFailedState:
                    case MechanicsTestState.ArmBTestFailedState:
                        // Each failure state shows the device's own message, wrapped in double
                        // quotes after a carriage return, and marks the prompt with the
                        // exclamation character. For example, DeviceMessage "X" yields the
                        // MessageFromDevice text, then "\r", then "X" in quotes.
                        return new Instruction(InMotionText.MessageFromDevice + "\r" + $"\"{DeviceMessage}\"",
                            InMotionText.ClickResetMechanicsToContinue, InstructionCharacter.Exclamation);
                    case MechanicsTestState.TowerATestState:
                    case MechanicsTestState.TowerBTestState:
                    case MechanicsTestState.ArmATestState:
                    case MechanicsTestState.ArmBTestState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                    case MechanicsTestState.RackIsTurningCwState:
                    case MechanicsTestState.RackIsTurningCcwState:
                        return new Instruction(InMotionText.RackIsTurning,
                            InMotionText.ThenSelectTheCorrespondingResult);
                    case MechanicsTestState.RackTestDoneState:
                        return new Instruction(InMotionText.IsTheRackTurningWithoutProblems,
                            InMotionText.SelectPassedOrFailed);
                    case MechanicsTestState.RemoveRackState:
                        return new Instruction(InMotionText.PleaseRemoveTheRack,
                        InMotionText.ClickAnyControlToContinue, InstructionCharacter.Yen);
                    default:
                        // When the mechanics state is unlisted, the checklist state must be
                        // Started, ReadyToFinish or Finished. Any other value makes the getter
                        // throw, and that includes reads triggered by the Instruction notification
                        // the handler raises.
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ClickTheTestButton,
                                    InMotionText.ClickFinishToEndTheTask);
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        public MechanicsTestActivityViewModel(MechanicsTestActivity activity) : base(activity)
        {
            _activity = activity;
            // Each command awaits the activity call inside an async lambda, so Execute returns at
            // the first await. The predicate is evaluated again only when the activity raises
            // PropertyChanged.
            ManOpRackCcwAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ManOpRackCcwAsync();
            }, CanDo);

            ManOpRackCwAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ManOpRackCwAsync();
            }, CanDo);

            // Stop uses its own predicate. In RackIsTurningCwState, CanDo is false, so the rack,
            // reset and test commands are disabled and Stop is the only command enabled. In
            // TowerATestFailedState the reverse holds: CanDo is true and Stop is disabled.
            StopRackAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.StopRackAsync();
            }, CanDoIfTurningOrError);

            ResetMechanicsAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ResetMechanicsAsync();
            }, CanDo);

            RunTowerTestAAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ManOpTowerAAsync();
            }, CanDo);

            RunTowerTestBAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ManOpTowerBAsync();
            }, CanDo);

            RunArmTestAAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ManOpArmAAsync();
            }, CanDo);

            RunArmTestBAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.ManOpArmBAsync();
            }, CanDo);

            // This subscription is the only link from activity changes to UI refresh. Without it,
            // bound properties and button states would stay at their initial values.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Any property change on the activity re-raises the same names regardless of
        /// e.PropertyName. ErrorList and ActActivityState are not among them.
        /// </summary>
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("ActMechanicsTestState");
            RaisePropertyChanged("ResultsList");
            RaisePropertyChanged("ProceedLabel");
            RaisePropertyChanged("HasArmA");
            RaisePropertyChanged("HasArmB");
            RaisePropertyChanged("HasTowerA");
            RaisePropertyChanged("HasTowerB");
            RaisePropertyChanged("HasRack");
            // The Proceed button re-queries too, so CanProceed sees the new state and the base
            // HasErrors value.
            ProceedCommand.RaiseCanExecuteChanged();
            ManOpRackCcwAsyncCommand.RaiseCanExecuteChanged();
            ManOpRackCwAsyncCommand.RaiseCanExecuteChanged();
            StopRackAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            RunTowerTestAAsyncCommand.RaiseCanExecuteChanged();
            RunTowerTestBAsyncCommand.RaiseCanExecuteChanged();
            RunArmTestAAsyncCommand.RaiseCanExecuteChanged();
            RunArmTestBAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// For example, in RackCcwFailedTestState both CanDo and the stop predicate are true, so
        /// the user can choose between stop and reset.
        /// </summary>
        private bool CanDo()
        {
            // The enum value 0 (TestDoneState, after a tower or arm test) is accepted alongside
            // the named states, among them a rack failure either way.
            return ActMechanicsTestState == MechanicsTestState.ReadyState || ActMechanicsTestState == 0 || ActMechanicsTestState == MechanicsTestState.RackCwFailedTestState || ActMechanicsTestState == MechanicsTestState.RackCcwFailedTestState
                || ActMechanicsTestState == MechanicsTestState.TowerATestFailedState
                || ActMechanicsTestState == MechanicsTestState.TowerBTestFailedState
                || ActMechanicsTestState == MechanicsTestState.ArmATestFailedState
                || ActMechanicsTestState == MechanicsTestState.ArmBTestFailedState
                || ActMechanicsTestState == MechanicsTestState.RemoveRackState;
        }
        private bool CanDoIfTurningOrError()
        {
            // Stop is allowed while the rack is turning either way, at state 0, and after a
            // rack failure either way. It is not allowed after any tower or arm failure.
            return ActMechanicsTestState == MechanicsTestState.RackIsTurningCwState
            || ActMechanicsTestState == MechanicsTestState.RackIsTurningCcwState
            || ActMechanicsTestState == 0
            || ActMechanicsTestState == MechanicsTestState.RackCwFailedTestState || ActMechanicsTestState == MechanicsTestState.RackCcwFailedTestState;
        }


        /// <summary>
        /// As an async void override, this returns to the caller at the await. Any exception from
        /// the activity's Proceed is raised on the synchronization context rather than returned to
        /// the caller.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// This accepts the same states as CanDo, and in addition requires that the base HasErrors
        /// is false. A failure state therefore allows proceeding only while no errors are reported.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActMechanicsTestState == MechanicsTestState.ReadyState || ActMechanicsTestState == 0 || ActMechanicsTestState == MechanicsTestState.RackCwFailedTestState || ActMechanicsTestState == MechanicsTestState.RackCcwFailedTestState
                || ActMechanicsTestState == MechanicsTestState.TowerATestFailedState
                || ActMechanicsTestState == MechanicsTestState.TowerBTestFailedState
                || ActMechanicsTestState == MechanicsTestState.ArmATestFailedState
                || ActMechanicsTestState == MechanicsTestState.ArmBTestFailedState
                || ActMechanicsTestState == MechanicsTestState.RemoveRackState) && !HasErrors;
        }
    }
}
