/*
 * Presents an arm/rack adjustment activity to a checklist screen by wrapping
 * ArmRackAdjustmentActivity and passing on its state, results, errors and arm flags. The current
 * adjustment state is mapped to an on-screen instruction and a proceed label. Each button is a
 * DelegateCommand that calls an async activity method, and it is enabled only when one of the
 * CanMove, CanTest or CanDo checks passes for the current state. Whenever the activity raises
 * PropertyChanged, the view model re-announces its derived properties and re-queries every
 * command, so the screen follows the activity's state machine. Resetting the XY adjustment first
 * asks for a yes/no confirmation.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.ArmRack
{
    /// <summary>
    /// Holds no adjustment state of its own: every value shown is read from the wrapped activity at
    /// the moment the view asks for it.
    /// </summary>
    public class ArmRackAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The same activity instance that is passed to the base class, kept here typed so its
        /// adjustment-specific members can be reached.
        /// </summary>
        private readonly ArmRackAdjustmentActivity _activity;
        /// <summary>
        /// The rotate and arm step commands share the CanMove check, so they are usable only while
        /// the activity waits in DoAdjustStepState.
        /// </summary>
        public DelegateCommand RotateRackCwAsyncCommand { get; }
        
        public DelegateCommand RotateRackCcwAsyncCommand { get;}
        
        public DelegateCommand MoveArmAInAsyncCommand { get;}
        public DelegateCommand MoveArmAOutAsyncCommand { get; }
        
        public DelegateCommand MoveArmBInAsyncCommand { get;}
        public DelegateCommand MoveArmBOutAsyncCommand { get; }
        
        /// <summary>
        /// The two position-check commands share the CanTest check and are usable only in
        /// TestAdjustmentState.
        /// </summary>
        public DelegateCommand CheckOppositeBeakerPositionAsyncCommand { get; }
        
        public DelegateCommand CheckLastBeakerPositionAsyncCommand { get; }
        
        /// <summary>
        /// Goes through ResetXyAdjustment rather than straight to the activity, so the user must
        /// confirm before anything is reset.
        /// </summary>
        public DelegateCommand ResetXyAdjustmentAsyncCommand { get; }
        
        /// <summary>
        /// The view listens to this request to show the yes/no dialog, and the dialog's result
        /// comes back through the callback given in ResetXyAdjustment.
        /// </summary>
        public InteractionRequest<IConfirmation> ResetConfirmationRequest { get; }
        
        public DelegateCommand ResetMechanicsAsyncCommand { get; }


        /// <summary>
        /// Not cached: the view sees a new value only because _activity_PropertyChanged raises a
        /// notification for this name.
        /// </summary>
        public ArmRackAdjustmentState ActArmRackAdjustmentState => _activity.ActArmRackAdjustmentState;
        
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        
        public bool HasArmA => _activity.HasArmA;
        
        public bool HasArmB => _activity.HasArmB;
        
        /// <summary>
        /// Private because it is only shown inside the warning text for the failure states.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;


        public override Instruction Instruction
        {
            get
            {
                // States that are not named here fall through to the default branch, which looks
                // at the checklist activity state instead.
                switch (ActArmRackAdjustmentState)
                {
                    case ArmRackAdjustmentState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    case ArmRackAdjustmentState.MovingTowerAFailedState:
                    case ArmRackAdjustmentState.MoveDeviceFailedSate:
                    case ArmRackAdjustmentState.MovingTowerBFailedState:
                    case ArmRackAdjustmentState.MovingArmAFailedState:
                    case ArmRackAdjustmentState.MovingArmBFailedState:
                    case ArmRackAdjustmentState.MovingRackFailedState:
                    case ArmRackAdjustmentState.SaveXyAdjustmentFailedState:
                    case ArmRackAdjustmentState.ResetXyAdjustmentFailedSate:
                        // For every failure state, the device text is shown in quotes after a
                        // carriage return. For example, a DeviceMessage of Timeout yields
                        // MessageFromDevice, then CR, then "Timeout".
                        return new Instruction(InMotionText.MessageFromDevice + "\r\"" + DeviceMessage + "\"", InMotionText.ClickAnyControlToContinue, InstructionCharacter.Warning);
                    case ArmRackAdjustmentState.MovingTowerARunningState:
                    case ArmRackAdjustmentState.MovingTowerBRunningState:
                    case ArmRackAdjustmentState.MovingArmARunningState:
                    case ArmRackAdjustmentState.MovingArmBRunningState:
                    case ArmRackAdjustmentState.MovingRackRunningState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                    case ArmRackAdjustmentState.MovingRackDoneState:
                        return new Instruction(InMotionText.SelectPassedOrFailed, InMotionText.ClickAnyControlToContinue);
                    case ArmRackAdjustmentState.ResetXyAdjustmentSate:
                        return new Instruction(InMotionText.ResettingArmRackAdjustment, InMotionText.PleaseWait);
                    // Uses the Error character rather than Warning, so this prompt is styled
                    // differently from the failure messages above.
                    case ArmRackAdjustmentState.MountRackState:
                        return new Instruction(InMotionText.PleaseMountTheRack,
                            InMotionText.ClickAnyControlToContinue, InstructionCharacter.Error);
                    case ArmRackAdjustmentState.ReadyState:
                      return new Instruction(InMotionText.RackTowerAdjustmentPreparation, InMotionText.ClickNextToStartTheAdjustment);

                    case ArmRackAdjustmentState.StartXyAdjustmentState:
                      return new Instruction(InMotionText.PreparingTheAdjustment, InMotionText.PleaseWait);
                
                    case ArmRackAdjustmentState.MoveDeviceState:
                      return new Instruction(InMotionText.Moving, InMotionText.PleaseWait);
                    
                    case ArmRackAdjustmentState.DoAdjustStepState:
                      // A KF device always gets the rack-only text, even when HasArmA or HasArmB
                      // is true, because this check comes first.
                      if (_activity.IsKfDevice)
                      {
                        return new Instruction(InMotionText.AdjustTheRackAccordinglyTheDocument, InMotionText.ClickNextToLoadTheAdjustment);
                      }

                      if (HasArmA || HasArmB)
                      {
                        // String.Format is called with no arguments, so it returns the resource
                        // text unchanged as long as that text holds no braces.
                        return new Instruction(String.Format(InMotionText.AdjustTheRackAndArmsAccordinglyTheDocument),
                          InMotionText.ClickNextToLoadTheAdjustment);
                      }

                      return new Instruction(InMotionText.AdjustTheRackAccordinglyTheDocument,
                        InMotionText.ClickNextToLoadTheAdjustment);

                    case ArmRackAdjustmentState.TestAdjustmentState:
                      return new Instruction(InMotionText.TestTheOppositeAndLastPositionDocument, InMotionText.ClickFinishToFinishTheAdjustment);
                    
                    case ArmRackAdjustmentState.CheckOppositeBeakerPosition:
                    case ArmRackAdjustmentState.CheckLastBeakerPosition:
                      return new Instruction(InMotionText.Moving, InMotionText.PleaseWait);
                    
                    case ArmRackAdjustmentState.CheckOppositeBeakerPositionWaitResultState:
                      return new Instruction(InMotionText.IsTheOppositePositionCentered, InMotionText.SelectPassedOrFailed);
                    
                    case ArmRackAdjustmentState.CheckLastBeakerPositionWaitResultState:
                      return new Instruction(InMotionText.IsTheLastPositionCentered, InMotionText.SelectPassedOrFailed);
                    
                    case ArmRackAdjustmentState.SaveXyAdjustmentState:
                      return new Instruction(InMotionText.SavingAdjustDate, InMotionText.PleaseWait);

                    default:
                        // When the adjustment state has no case above, Started, Finishing and
                        // Finished show the test button hint. Any other checklist state throws
                        // ArgumentOutOfRangeException from the getter, so a new adjustment state
                        // reaching this point needs its own case.
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.Finishing:
                            case ChecklistActivityState.Finished:
                            return new Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }

            }
        }

        /// <summary>
        /// Each command gets its predicate here, and the predicate is re-evaluated every time the
        /// command is queried. The async lambdas run fire-and-forget: Execute returns as soon as
        /// the first await yields.
        /// </summary>
        public ArmRackAdjustmentActivityViewModel(ArmRackAdjustmentActivity activity):base(activity)
        {

            _activity = activity;
            RotateRackCwAsyncCommand = new DelegateCommand(async () => await _activity.RotateRackCw(), CanMove);
            RotateRackCcwAsyncCommand = new DelegateCommand(async () => await _activity.RotateRackCcw(), CanMove);
            MoveArmAInAsyncCommand = new DelegateCommand(async () => await _activity.ArmAAdjustmentStepIn(), CanMove);
            MoveArmAOutAsyncCommand = new DelegateCommand(async () => await _activity.ArmAAdjustmentStepOut(), CanMove);
            MoveArmBInAsyncCommand = new DelegateCommand(async () => await _activity.ArmBAdjustmentStepIn(), CanMove);
            MoveArmBOutAsyncCommand = new DelegateCommand(async () => await _activity.ArmBAdjustmentStepOut(), CanMove);
            CheckOppositeBeakerPositionAsyncCommand =
                new DelegateCommand(async () => await _activity.CheckOppositeBeakerPositionAsync(), CanTest);
            CheckLastBeakerPositionAsyncCommand =
                new DelegateCommand(async () => await _activity.CheckLastBeakerPositionAsync(), CanTest);
            ResetConfirmationRequest = new InteractionRequest<IConfirmation>();
            ResetXyAdjustmentAsyncCommand = new DelegateCommand(async () => await ResetXyAdjustment(), CanDo);
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(),CanDo);
          // Subscribes only after every command exists, because the handler calls
          // RaiseCanExecuteChanged on each of them.
          _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Ignores which property changed and refreshes everything, so any activity change updates
        /// the instruction, labels and all button states at once.
        /// </summary>
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActArmRackAdjustmentState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(HasArmA));
            RaisePropertyChanged(nameof(HasArmB));

            // ProceedCommand comes from the base class and is re-queried together with the
            // commands created here.
            ProceedCommand.RaiseCanExecuteChanged();
            RotateRackCwAsyncCommand.RaiseCanExecuteChanged();
            RotateRackCcwAsyncCommand.RaiseCanExecuteChanged();
            MoveArmAInAsyncCommand.RaiseCanExecuteChanged();
            MoveArmAOutAsyncCommand.RaiseCanExecuteChanged();
            MoveArmBInAsyncCommand.RaiseCanExecuteChanged();
            MoveArmBOutAsyncCommand.RaiseCanExecuteChanged();
            CheckOppositeBeakerPositionAsyncCommand.RaiseCanExecuteChanged();
            CheckLastBeakerPositionAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            ResetXyAdjustmentAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only the manual test phase permits the opposite and last beaker checks.
        /// </summary>
        private bool CanTest()
        {
            return ActArmRackAdjustmentState == ArmRackAdjustmentState.TestAdjustmentState;
        }

        /// <summary>
        /// Allows resets in the ready state, in every failure state listed, and in RemoveRackState
        /// and MovingRackDoneState. It never allows them while a move, save or reset is running.
        /// </summary>
        private bool CanDo()
        {
            return ActArmRackAdjustmentState == ArmRackAdjustmentState.ReadyState 
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingRackFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingTowerAFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.ResetXyAdjustmentFailedSate
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingTowerBFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingArmAFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingArmBFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.RemoveRackState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingRackDoneState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MoveDeviceFailedSate
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.SaveXyAdjustmentFailedState;
        }
        
        /// <summary>
        /// Manual rack and arm steps are allowed only in the adjustment step, so steps cannot be
        /// issued while a move is in progress.
        /// </summary>
        private bool CanMove()
        {
            return ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState;
        }

        /// <summary>
        /// Overrides as async void, so the caller cannot await the result. Exceptions are caught
        /// because one that escapes an async void method is rethrown on the synchronization context
        /// rather than returned to the caller.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Accepts the same states as CanDo except ResetXyAdjustmentFailedSate, adds
        /// DoAdjustStepState and TestAdjustmentState, and also requires HasErrors from the base
        /// class to be false.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActArmRackAdjustmentState == ArmRackAdjustmentState.ReadyState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingRackFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.SaveXyAdjustmentFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingTowerAFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MoveDeviceFailedSate
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingTowerBFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingArmAFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingArmBFailedState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingRackDoneState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.RemoveRackState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState
                   || ActArmRackAdjustmentState == ArmRackAdjustmentState.TestAdjustmentState)
                   && !HasErrors;
        }

        /// <summary>
        /// Shows Next for the ready, adjust and move states and the base label otherwise. In
        /// MoveDeviceState the label reads Next, but CanProceed keeps the button disabled.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if (ActArmRackAdjustmentState == ArmRackAdjustmentState.ReadyState ||
                    ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState ||
                    ActArmRackAdjustmentState == ArmRackAdjustmentState.MoveDeviceState)
                {
                    return Text.Next;
                }

                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// Raise returns once the dialog has been requested. The reset itself runs later in the
        /// callback, and only if the user confirmed.
        /// </summary>
        private async Task ResetXyAdjustment()
        {
            try
            {
                ResetConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.YesNo)
                {
                    Title = InMotionText.ResetArmRackAdjustment,
                    Content = InMotionText.DoYouReallyWantToResetTheArmRackAdjustment
                }, async r =>
                {
                    if (r.Confirmed)
                    {
                        await _activity.ResetXyAdjustmentAsync();
                    }
                });
                // Awaiting an already completed task finishes synchronously, so this method's task
                // completes without waiting for the callback's reset.
                await Task.FromResult(0);
            }
            catch (Exception)
            {
                //ignored
            }
        }
    }
}
