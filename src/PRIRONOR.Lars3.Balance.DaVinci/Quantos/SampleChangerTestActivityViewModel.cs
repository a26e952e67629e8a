/*
 * Presents the sample changer test to the user: it turns the activity's state and moving state
 * into an instruction text and colour, and exposes commands that forward lift, head and motor-test
 * requests to the activity. Property changes from the activity are relayed: a change of State or
 * MovingState re-raises Instruction and re-queries the proceed command, and a new sample changer
 * position starts a vial fetch. The move commands and proceeding are disabled while the activity
 * reports Running or TestRunning. Reading Instruction also updates StandStill as a side effect.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class SampleChangerTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly SampleChangerTestActivity _activity;
        private IMediaManager _mediaManager;
        /// <summary>
        /// Set as a side effect each time Instruction is read; true except while the lift is
        /// moving, the motor test runs, or the activity is finishing.
        /// </summary>
        private bool _standStill;
        public DelegateCommand UnlockHeadCommand { get; }
        public DelegateCommand LockHeadCommand { get; }
        public DelegateCommand MoveLiftUpCommand { get; }
        public DelegateCommand MoveLiftDownCommand { get; }
        public DelegateCommand MotorTestCommand { get; }
        public DelegateCommand OpenQuantosServiceManualCommand { get; }

        private string DeviceMessage => _activity.DeviceMessage;

        public bool StandStill
        {
            get => _standStill;
            set
            {
                _standStill = value;
                RaisePropertyChanged(nameof(StandStill));
            }
        }

        public bool MotorTestIsStarted
        {
            get => GetProperty<bool>(nameof(MotorTestIsStarted));
            set => SetProperty(nameof(MotorTestIsStarted), value);
        }

        public int ElapsedMovingTime
        {
            get => GetProperty<int>(nameof(ElapsedMovingTime));
            set => SetProperty(nameof(ElapsedMovingTime), value);
        }

        public int NewSampleChangerPos
        {
            get => GetProperty<int>(nameof(NewSampleChangerPos));
            set
            {
                SetProperty(nameof(NewSampleChangerPos), value);
                RaisePropertyChanged(nameof(NewSampleChangerPos));
            }
        }

        public override Instruction Instruction
        {
            get
            {
                // StandStill starts true on every read and is cleared only in the Running,
                // TestRunning and ReadyToFinish branches below; each assignment raises
                // StandStill's change notification.
                StandStill = true;
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        if (_activity.MovingState == MovingState.VialRequested)
                        {
                            return new Instruction(DaVinciText.NoVesevmeVeltedPlaceVesselAndTryAgain,
                                DaVinciText.ClickAnyControlToContinue, InstructionCharacter.Red);
                        }
                        if (_activity.MovingState == MovingState.TestRunning)
                        {
                            StandStill = false;
                            return new Instruction(DaVinciText.MotorTestInProgress, Text.PleaseWait);
                        }
                        if (_activity.MovingState == MovingState.Running)
                        {
                            StandStill = false;
                            return new Instruction(Text.PleaseWait, "\r\n");
                        }
                        if (_activity.MovingState == MovingState.TestOkay)
                        {
                            return new Instruction(DaVinciText.MotorTestPassed, DaVinciText.ContinueYourWork,
                                InstructionCharacter.Green);
                        }
                        // A null DeviceMessage does not equal the empty string, so TestError with
                        // a null message lands here rather than in the time-limit branch.
                        if (_activity.MovingState == MovingState.TestError && DeviceMessage != "")
                        {
                            return new Instruction(DaVinciText.MotorTestDeviceProblem, DaVinciText.ContinueYourWork,
                                InstructionCharacter.Orange);
                        }
                        // Only TestError with exactly an empty message is reported with the
                        // time-limit text.
                        if (_activity.MovingState == MovingState.TestError && DeviceMessage == "")
                        {
                            return new Instruction(DaVinciText.MotorTestFailedTimeLimit, DaVinciText.ContinueYourWork,
                                InstructionCharacter.Orange);
                        }
                        // Fallback for any other moving state: with DeviceMessage "abc" the red
                        // instruction quotes it after MessageFromDevice as ": \"abc\""; a null or
                        // empty message gives the neutral test prompt.
                        return DeviceMessage?.Length > 0
                            ? new Instruction(DaVinciText.MessageFromDevice + ": \"" + DeviceMessage + "\"",
                                DaVinciText.ConfirmResultAndClickFinishToEndTheTask, InstructionCharacter.Red)
                            : new Instruction(DaVinciText.PerformTheSampleChangerTest,
                                DaVinciText.ConfirmResultAndClickFinishToEndTheTask);

                    case ChecklistActivityState.ReadyToFinish:
                        StandStill = false;
                        return new Instruction(DaVinciText.Finishing, Text.PleaseWait);
                    // Any activity state other than Started or ReadyToFinish makes every read of
                    // Instruction throw.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public SampleChangerTestActivityViewModel(SampleChangerTestActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // These three properties are registered against the activity, and their getters and
            // setters go through the base class's GetProperty and SetProperty.
            RegisterProperty<int>(_activity, nameof(NewSampleChangerPos));
            RegisterProperty<int>(_activity, nameof(ElapsedMovingTime));
            RegisterProperty<bool>(_activity, nameof(MotorTestIsStarted));
            // Each move command runs its activity call asynchronously and is enabled by CanMove;
            // observing Instruction means the enabled state is re-evaluated whenever Instruction's
            // change is raised, which the activity handler does on every State or MovingState
            // change.
            LockHeadCommand = new DelegateCommand(async () => { await _activity.LockHead(); }, CanMove)
                .ObservesProperty(() => Instruction)
                .ObservesProperty(() => _activity.MovingState);
            UnlockHeadCommand = new DelegateCommand(async () => { await _activity.UnlockHead(); }, CanMove)
                .ObservesProperty(() => Instruction)
                .ObservesProperty(() => _activity.MovingState);

            MoveLiftUpCommand = new DelegateCommand(async () => { await _activity.MoveLiftToHomePos(); }, CanMove)
                .ObservesProperty(() => Instruction)
                .ObservesProperty(() => _activity.MovingState);

            MoveLiftDownCommand = new DelegateCommand(async () => { await _activity.MoveLiftToSafePos(); }, CanMove)
                .ObservesProperty(() => Instruction)
                .ObservesProperty(() => _activity.MovingState);

            MotorTestCommand = new DelegateCommand(async () => { await _activity.MotorTest(); }, CanMove)
                .ObservesProperty(() => Instruction)
                .ObservesProperty(() => _activity.MovingState);

            // Has no CanExecute check; whether the document exists is exposed separately through
            // HasOpenQuantosServiceManual.
            OpenQuantosServiceManualCommand = new DelegateCommand(OpenQuantosServiceManual);

            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private void OpenQuantosServiceManual()
        {
            _mediaManager.OpenDocument("QuantosServiceManualDocumentNumber");
        }

        public bool HasOpenQuantosServiceManual => _mediaManager.IsDocumentAvailable("QuantosServiceManualDocumentNumber");

        /// <summary>
        /// Runs for every property change of the activity; the vial fetch is awaited inside an
        /// async void handler, so its outcome is not observed by whoever raised the event.
        /// </summary>
        private async void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_activity.State) || e.PropertyName == nameof(_activity.MovingState))
            {
                RaisePropertyChanged(nameof(Instruction));
                ProceedCommand.RaiseCanExecuteChanged();
            }

            if (e.PropertyName == nameof(_activity.NewSampleChangerPos))
            {
                // Fetches the vial at the position just published by the activity, so each new
                // position value starts one fetch.
                await _activity.FetchVial(_activity.NewSampleChangerPos);
            }
        }

        /// <summary>
        /// Blocks manual moves and tests while a movement or motor test is in progress;
        /// VialRequested, TestOkay and TestError all allow new commands.
        /// </summary>
        private bool CanMove()
        {
            return _activity.MovingState != MovingState.Running && _activity.MovingState != MovingState.TestRunning;
        }

        /// <summary>
        /// Adds the same in-motion block to the base rule; once the activity leaves Running or
        /// TestRunning the base decision applies unchanged.
        /// </summary>
        public override bool CanProceed()
        {
            if (_activity.MovingState == MovingState.Running || _activity.MovingState == MovingState.TestRunning)
            {
                return false;
            }
            return base.CanProceed();
        }
    }
}
