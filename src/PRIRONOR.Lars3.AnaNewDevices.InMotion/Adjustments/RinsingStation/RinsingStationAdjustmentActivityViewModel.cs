/*
 * Binds the rinsing station adjustment activity to the UI. The view model mirrors the activity's
 * state, maps each state to an instruction, and exposes commands to step the arm in or out, reset
 * the adjustment after a confirmation, and reset the mechanics. Every PropertyChanged from the
 * activity re-raises the view model's properties and re-queries all command CanExecute checks, so
 * enablement tracks the state. Stepping is allowed only in DoAdjustStepState and both resets only
 * in ReadyState. Proceed forwards to the activity and swallows its exceptions.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using ChecklistActivityState = PRIRONOR.Lars3.Activity.Checklist.ChecklistActivityState;
using checklist = PRIRONOR.Lars3.Activity.Checklist;


namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RinsingStation
{

    public class RinsingStationAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The single source of state; every property here reads through to it.
        /// </summary>
        private readonly RinsingStationAdjustmentActivity _activity;

        public DelegateCommand MoveArmInAsyncCommand { get; }
        public DelegateCommand MoveArmOutAsyncCommand { get; }
        public DelegateCommand ResetRinsingStationAdjustmentAsyncCommand { get; }
        /// <summary>
        /// Raised by ResetRinsingStationAdjustment; the view shows the dialog and calls back with
        /// the user's answer.
        /// </summary>
        public InteractionRequest<IConfirmation> ResetConfirmationRequest { get; }
        public DelegateCommand ResetMechanicsAsyncCommand { get; }

        /// <summary>
        /// Это свойство текущего состояния процесса адъюстировки
        /// </summary>
        public RinsingStationAdjustmentState ActRinsingStationAdjustmentState  => _activity.ActRinsingStationAdjustmentState;

        /// <summary>
        /// Это результат временного выполнения 
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

        /// <summary>
        /// Это сообщение об ошибке 
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;

        /// <summary>
        /// Это переопределение для Instruction-текстов 
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // Chosen only from the activity's adjustment state; the checklist state is
                // consulted only in the default branch.
                switch (ActRinsingStationAdjustmentState)
                {
                    case RinsingStationAdjustmentState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);

                    // All four failed states share one error instruction that quotes the device
                    // text.
                    case RinsingStationAdjustmentState.StartRinsingStationAdjustmentFailedState:
                    case RinsingStationAdjustmentState.SaveRinsingStationAdjustmentFailedState:
                    case RinsingStationAdjustmentState.ResetRinsingStationAdjustmentFailedSate:
                    case RinsingStationAdjustmentState.MoveDeviceFailedSate:

                        // DeviceMessage holds whatever DoFunctionAsync last stored; a failure
                        // caused by an exception sets no new message.
                        return new Instruction($"{InMotionText.MessageFromDevice}\r\"{DeviceMessage}\"",
                            InMotionText.ClickFinishToEndTheTask, InstructionCharacter.Error);

                    case RinsingStationAdjustmentState.ResetRinsingStationAdjustmentSate:
                        return new Instruction(InMotionText.ResettingRinsingStationAdjustment, InMotionText.PleaseWait);

                    // Pairs with ProceedLabel returning Next in this state.
                    case RinsingStationAdjustmentState.ReadyState:

                        return new Instruction(InMotionText.RackTowerAdjustmentPreparation,
                            InMotionText.ClickNextToStartTheAdjustment);

                    case RinsingStationAdjustmentState.StartRinsingStationAdjustmentState:
                        return new Instruction(InMotionText.PreparingTheAdjustment, InMotionText.PleaseWait);

                    // Stepping and idle adjusting share one instruction, so the text stays the
                    // same while each step runs.
                    case RinsingStationAdjustmentState.DoAdjustStepState:

                    case RinsingStationAdjustmentState.MoveDeviceState:
                        return new Instruction(InMotionText.AdjustTheRinsingStationPositionAccordinglyTheDocument,
                            InMotionText.ClickFinishToLoadTheAdjustment);

                    case RinsingStationAdjustmentState.SaveRinsingStationAdjustmentState:

                        return new Instruction(InMotionText.SavingAdjustDate, InMotionText.PleaseWait);


                    // Unlisted states, such as NotActive and ReadyToFinishState, fall back to the
                    // checklist state; any checklist state other than the three below throws.
                    default:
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

        public RinsingStationAdjustmentActivityViewModel(RinsingStationAdjustmentActivity activity) : base(activity)
        {
            _activity = activity;

            /// <summary>
            /// Это команда перемещения стрелки внутрь
            /// </summary>
            MoveArmInAsyncCommand = new DelegateCommand(async () =>
            {
                await _activity.RinsingStationAdjustmentStepIn();
            }
            , CanMove);

            /// <summary>
            /// Это команда перемещения стрелки наружу
            /// </summary>
            MoveArmOutAsyncCommand = new DelegateCommand(async () => 
            {
                await _activity.RinsingStationAdjustmentStepOut();
            }
            , CanMove);

            /// <summary>
            /// Это запрос на подтверждение регулировки
            /// </summary>
            ResetConfirmationRequest = new InteractionRequest<IConfirmation>();

            /// <summary>
            /// Это команда запуска сброса регулировки
            /// </summary>
            ResetRinsingStationAdjustmentAsyncCommand = new DelegateCommand(async () => 
            {
                // Goes through the confirmation dialog instead of calling the activity directly.
                await ResetRinsingStationAdjustment();
            }
            ,CanDoReset);

            
            /// <summary>
            /// Это команда сброса прибора
            /// </summary>
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => { await _activity.ResetMechanicsAsync(); }
                , CanDoReset);

            // This subscription is the only path by which activity changes reach the UI bindings.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Это изменение события свойства, которое вызывает перерисовку контролов
        /// </summary>
        /// <param name="sender">Это вызывающий объект</param>
        /// <param name="e">Это событие</param>
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The changed property's name is ignored; every change refreshes everything.
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActRinsingStationAdjustmentState));
            RaisePropertyChanged(nameof(ResultsList));
            
            RaisePropertyChanged(nameof(ProceedLabel));
            // Commands do not re-query by themselves; without these calls their enablement would
            // not follow the state.
            ProceedCommand.RaiseCanExecuteChanged();
            MoveArmInAsyncCommand.RaiseCanExecuteChanged();
            MoveArmOutAsyncCommand.RaiseCanExecuteChanged();
            ResetRinsingStationAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Both reset commands are allowed only while idle in ReadyState.
        /// </summary>
        private bool CanDoReset()
        {
            return ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ReadyState;
        }

        /// <summary>
        /// Arm moves are allowed only while the adjustment waits for a step.
        /// </summary>
        private bool CanMove()
        {
            return ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.DoAdjustStepState;
        }

        /// <summary>
        /// Это объявление переопределения для метода ~Proceed
        /// </summary>
         public override async void Proceed()
        {
            // Proceed is async void, so an exception escaping it would go to the synchronization
            // context; it is swallowed here instead.
            try
            {
                await _activity.Proceed();
            }
            catch (Exception)
            {
                // ignored
            }
        }
 
        /// <summary>
        /// Это переопределение метода ~CanProceed
        /// </summary>
         public override bool CanProceed()
        {

            // Proceed is open when a run can start (NotActive, ReadyState), be saved (DoAdjustStepState) or be
            // ended after a failure; it stays closed while any device call is in progress.
            return ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.NotActive ||
                   ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ReadyState ||
                   ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.MoveDeviceFailedSate||
                   ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ResetRinsingStationAdjustmentFailedSate ||
                   ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.StartRinsingStationAdjustmentFailedState ||
                   ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.SaveRinsingStationAdjustmentFailedState ||
                   ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.DoAdjustStepState;
        }

        /// <summary>
        /// Это переопределение свойства ProceedLabel
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                // The two starting states show Next; all other states keep the base label.
                if (ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.NotActive ||
                    ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ReadyState)
                {
                    return PRIRONOR.Lars3.Properties.Text.Next;
                }
                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// Это закрытая асинхронная задача
        /// </summary>
        private async Task ResetRinsingStationAdjustment()
        {
            // Raise returns at once, and the callback runs later when the dialog closes.
            try
            {
                ResetConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.ConfirmCancel)
                    {
                        Title = InMotionText.ResetRinsingStationAdjustment,
                        Content = InMotionText.DoYouReallyWantToResetTheRinsingStationAdjustment
                    },
                    async r =>
                    {
                        // Cancelling the dialog leaves the adjustment untouched.
                        if (r.Confirmed) 
                        {
                            await _activity.ResetRinsingStationAdjustmentAsync();
                        }
                    });
                // An already completed task, so this method ends without waiting for the user's
                // answer or the reset.
                await Task.FromResult(0);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
