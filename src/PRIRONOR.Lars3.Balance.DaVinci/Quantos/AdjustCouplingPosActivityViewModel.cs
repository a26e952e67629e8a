/*
 * Presents a coupling-position adjustment activity to the checklist UI by turning the activity's
 * AdjustCouplingState into an instruction, a proceed label, a proceed permission and the enabled
 * state of the head, pin and save commands. Every one of these is read from the activity each time
 * it is asked for, so the view model holds no state beyond the activity and the media manager.
 * When the activity reports an AdjustCouplingState change, the handler re-raises the dependent
 * property notifications and re-queries the proceed command, and the other commands refresh
 * because they observe Instruction. Proceed and each command action await an activity call, ignore
 * cancellation and log any other failure.
 */
using System;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class AdjustCouplingPosActivityViewModel : ChecklistActivityViewModel
    {
        private readonly AdjustCouplingPosActivity _activity;
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Static, so one logger is shared by all instances; Proceed and every command action
        /// report failures through it.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        public DelegateCommand OpenQuantosServiceManualCommand { get; }
        public DelegateCommand LockHeadCommand { get; }
        public DelegateCommand UnlockHeadCommand { get; }
        public DelegateCommand MovePinOPointOneMmUpCommand { get; }
        public DelegateCommand MovePinOPointOneMmDownCommand { get; }
        public DelegateCommand SaveTheNewCouplingPosCommand { get; }

        /// <summary>
        /// Returns the same value as AdjustCouplingState; both are re-raised together in
        /// _activity_PropertyChanged, so bindings to either stay current.
        /// </summary>
        public AdjustCouplingState ActDosingLiftStateMoving => _activity.AdjustCouplingState;
        /// <summary>
        /// Private and read only by the last branch of the Instruction getter.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;
        public AdjustCouplingState AdjustCouplingState => _activity.AdjustCouplingState;

        public override Instruction Instruction
        {
            // The states are checked in a fixed order and the first match wins; the device message
            // is used only when none of the listed states match. For example, ReadyState with a
            // non-empty DeviceMessage still yields the adjustment instructions, not the message.
            get
            {
                if (_activity.AdjustCouplingState == AdjustCouplingState.RunningState || _activity.AdjustCouplingState == AdjustCouplingState.InitializeState)
                {
                    return new Instruction(Text.PleaseWait);
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.HighestPositionReached)
                {
                    return new Instruction(DaVinciText.HighestCouplingPositionReached, DaVinciText.ClickAnyControlToContinue, InstructionCharacter.AttentionFilled);
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.LowestPositionReached)
                {
                    return new Instruction(DaVinciText.LowestCouplingPositionReached, DaVinciText.ClickAnyControlToContinue, InstructionCharacter.AttentionFilled);
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.ReadyState)
                {
                    return new Instruction(DaVinciText.AdjustCouplingPositionInstructions);
                }

                // ReadyToFinishState and FinishedState get an instruction made of two empty
                // strings instead of reaching the device-message branch or the exception.
                if (_activity.AdjustCouplingState == AdjustCouplingState.ReadyToFinishState)
                {
                    return new Instruction("", "");
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.FinishedState)
                {
                    return new Instruction("", "");
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.WrongHeadTypeState)
                {
                    // The text joins the resource string with both allowed head types; with types
                    // "A" and "B" the first line ends in " (A " + DaVinciText.Or + " B).".
                    // InsertDosingHeadState below builds its text the same way, without the error
                    // marker.
                    return new Instruction(DaVinciText.NoDosingHeadDetected + " (" + _activity.XmAllowedHeadType1 + " " + DaVinciText.Or + " " + _activity.XmAllowedHeadType2 + ").", DaVinciText.ClickNextInstruction, InstructionCharacter.Error);
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.InsertDosingHeadState)
                {
                    return new Instruction(DaVinciText.PleaseInsertAnEmptyDosingHead + " (" + _activity.XmAllowedHeadType1 + " " + DaVinciText.Or + " " + _activity.XmAllowedHeadType2 + ").", DaVinciText.ClickNextInstruction);
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.PrepareDeviceForAdjustmentState)
                {
                    return new Instruction(DaVinciText.RemoveAllDraftShields, DaVinciText.ClickNextInstruction);
                }

                if (_activity.AdjustCouplingState == AdjustCouplingState.CouplingPosOutOfRangeState)
                {
                    return new Instruction(DaVinciText.TheSelectedCouplingPositionIsOutOfRange, DaVinciText.PleaseAdjustTheCouplingPosition, InstructionCharacter.AttentionFilled);
                }

                // The null-conditional makes a null message compare as false, so both null and ""
                // skip this branch.
                if (DeviceMessage?.Length > 0)
                {
                    return new Instruction(DaVinciText.MessageFromDevice + ": " + "\"" + DeviceMessage + "\"", DaVinciText.ConfirmResultAndClickFinishToEndTheTask, InstructionCharacter.AttentionFilled);
                }

                // Reached for any state not listed above when the device message is null or empty;
                // the exception goes to whatever reads Instruction, such as a binding.
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Running and initializing block proceeding outright, the three setup states (wrong head,
        /// insert head, prepare device) always allow it because Proceed handles them itself, and
        /// every other state defers to the base checklist rule.
        /// </summary>
        public override bool CanProceed()
        {
            if (_activity.AdjustCouplingState == AdjustCouplingState.RunningState|| _activity.AdjustCouplingState == AdjustCouplingState.InitializeState)
            {
                return false;
            }

            if (_activity.AdjustCouplingState == AdjustCouplingState.WrongHeadTypeState || _activity.AdjustCouplingState == AdjustCouplingState.InsertDosingHeadState || _activity.AdjustCouplingState == AdjustCouplingState.PrepareDeviceForAdjustmentState)
            {
                return true;
            }

            return base.CanProceed();
        }

        /// <summary>
        /// async void so it can override the base method; both catch blocks keep exceptions inside,
        /// since an async void method returns no task a caller could observe. Cancellation is
        /// dropped silently and any other error is only logged.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                // The two head states re-check the mounted head, Ready and prepare-device advance
                // the activity's own sequence, and every other state, e.g. ReadyToFinishState,
                // falls through to the base checklist proceed.
                switch (_activity.AdjustCouplingState)
                {
                    case AdjustCouplingState.WrongHeadTypeState:
                    case AdjustCouplingState.InsertDosingHeadState:
                        await _activity.IsCorrectHeadMounted();
                        break;
                    case AdjustCouplingState.ReadyState:
                    case AdjustCouplingState.PrepareDeviceForAdjustmentState:
                        await _activity.Proceed();
                        break;
                    default:
                        base.Proceed();
                        break;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public override string ProceedLabel
        {
            get
            {
                // Shows the generic Next text in the same three setup states that CanProceed
                // always allows; other states keep the base label.
                switch (_activity.AdjustCouplingState)
                {
                    case AdjustCouplingState.WrongHeadTypeState:
                    case AdjustCouplingState.InsertDosingHeadState:
                    case AdjustCouplingState.PrepareDeviceForAdjustmentState:
                        return PRIRONOR.Lars3.Properties.Text.Next;
                }

                return base.ProceedLabel;
            }
        }
        
        /// <summary>
        /// The PropertyChanged subscription is made last, so no state change reaches this view
        /// model before construction ends.
        /// </summary>
        public AdjustCouplingPosActivityViewModel(AdjustCouplingPosActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;

            // Each head, pin and save command follows the same pattern: await one activity call,
            // ignore cancellation, log anything else, and use CanMove as the can-execute test.
            // Observing Instruction ties re-evaluation to the notification raised in
            // _activity_PropertyChanged.
            LockHeadCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        await _activity.LockHead();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }, CanMove)
                .ObservesProperty(() => _activity.AdjustCouplingState)
                .ObservesProperty(() => Instruction);

            UnlockHeadCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        await _activity.UnlockHead();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }, CanMove)
                .ObservesProperty(() => _activity.AdjustCouplingState)
                .ObservesProperty(() => Instruction);

            MovePinOPointOneMmUpCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        await _activity.MovePinOPointOneMmUp();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }, CanMove)
                .ObservesProperty(() => _activity.AdjustCouplingState)
                .ObservesProperty(() => Instruction);

            MovePinOPointOneMmDownCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        await _activity.MovePinOPointOneMmDown();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }, CanMove)
                .ObservesProperty(() => _activity.AdjustCouplingState)
                .ObservesProperty(() => Instruction);

            // Saving uses the same CanMove gate as the pin moves, so it is available in the same
            // states, including both limit-reached states and the out-of-range state.
            SaveTheNewCouplingPosCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        await _activity.SaveTheNewCouplingPos();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }, CanMove)
                .ObservesProperty(() => _activity.AdjustCouplingState)
                .ObservesProperty(() => Instruction);

            _mediaManager = mediaManager;

            // Has no can-execute test, so it stays enabled whatever the state; whether the
            // document exists is exposed separately by HasOpenQuantosServiceManual.
            OpenQuantosServiceManualCommand = new DelegateCommand(OpenQuantosServiceManual);

            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Blocks every command while running, initializing or in a setup state; in
        /// HighestPositionReached, LowestPositionReached and CouplingPosOutOfRangeState they stay
        /// enabled, which matches the instruction in the limit states to click any control to
        /// continue.
        /// </summary>
        private bool CanMove()
        {
            return _activity.AdjustCouplingState != AdjustCouplingState.RunningState 
                && _activity.AdjustCouplingState != AdjustCouplingState.WrongHeadTypeState
                && _activity.AdjustCouplingState != AdjustCouplingState.InitializeState
                && _activity.AdjustCouplingState != AdjustCouplingState.InsertDosingHeadState 
                && _activity.AdjustCouplingState != AdjustCouplingState.PrepareDeviceForAdjustmentState;
        }
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Compares against a string literal, so a rename of AdjustCouplingState on the
            // activity would silently stop these notifications.
            if (e.PropertyName == "AdjustCouplingState")
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(AdjustCouplingState));
                RaisePropertyChanged(nameof(ActDosingLiftStateMoving));
                
                // CanProceed also depends on the state, so the proceed command is re-queried here;
                // the other commands refresh through their observation of Instruction.
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        private void OpenQuantosServiceManual()
        {
            // Uses the same document key as HasOpenQuantosServiceManual; both must keep the
            // identical string so that the flag and the action refer to one document.
            _mediaManager.OpenDocument("QuantosServiceManualDocumentNumber");
        }

        public bool HasOpenQuantosServiceManual => _mediaManager.IsDocumentAvailable("QuantosServiceManualDocumentNumber");
    }
} 
