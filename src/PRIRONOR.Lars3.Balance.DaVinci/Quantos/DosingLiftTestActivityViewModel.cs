using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// View model of the dosing lift test: the lift is moved to each position and the head locked
    /// and unlocked while the lift stands still; the result is checked and Finish ends the test.
    /// </summary>
    public class DosingLiftTestActivityViewModel : ChecklistActivityViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly DosingLiftTestActivity _activity;

        public DelegateCommand MoveLiftToHomePosCommand { get; }
        public DelegateCommand MoveLiftToDosePosCommand { get; }
        public DelegateCommand MoveLiftToLowestPosCommand { get; }
        public DelegateCommand MoveLiftToSafePosCommand { get; }
        public DelegateCommand LockHeadCommand { get; }
        public DelegateCommand UnlockHeadCommand { get; }

        public DosingLiftTestActivityViewModel(DosingLiftTestActivity activity) : base(activity)
        {
            _activity = activity;
            MoveLiftToHomePosCommand = new DelegateCommand(() => Run(_activity.MoveLiftToHomePos), CanMove);
            MoveLiftToDosePosCommand = new DelegateCommand(() => Run(_activity.MoveLiftToDosePos), CanMove);
            MoveLiftToLowestPosCommand = new DelegateCommand(() => Run(_activity.MoveLiftToLowestPos), CanMove);
            MoveLiftToSafePosCommand = new DelegateCommand(() => Run(_activity.MoveLiftToSafePos), CanMove);
            LockHeadCommand = new DelegateCommand(() => Run(_activity.LockHead), CanMove);
            UnlockHeadCommand = new DelegateCommand(() => Run(_activity.UnlockHead), CanMove);
            _activity.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(DosingLiftTestActivity.DosingLiftMovingState))
                    return;
                RaisePropertyChanged(nameof(Instruction));
                foreach (var command in new[] { MoveLiftToHomePosCommand, MoveLiftToDosePosCommand, MoveLiftToLowestPosCommand, MoveLiftToSafePosCommand, LockHeadCommand, UnlockHeadCommand })
                    command.RaiseCanExecuteChanged();
            };
        }

        public DosingLiftMovingState DosingLiftMovingState => _activity.DosingLiftMovingState;

        public override Instruction Instruction
        {
            get
            {
                if (_activity.DosingLiftMovingState == DosingLiftMovingState.Running)
                    return new Instruction(Text.PleaseWait);

                return _activity.DeviceMessage?.Length > 0
                    ? new Instruction(DaVinciText.MessageFromDevice + ": \"" + _activity.DeviceMessage + "\"", DaVinciText.ConfirmResultAndClickFinishToEndTheTask, InstructionCharacter.Red)
                    : new Instruction(DaVinciText.DosingLiftTest, DaVinciText.ConfirmResultAndClickFinishToEndTheTask);
            }
        }

        private bool CanMove()
        {
            return _activity.DosingLiftMovingState != DosingLiftMovingState.Running && CanEdit;
        }

        private static async void Run(Func<Task> move)
        {
            try
            {
                await move();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
