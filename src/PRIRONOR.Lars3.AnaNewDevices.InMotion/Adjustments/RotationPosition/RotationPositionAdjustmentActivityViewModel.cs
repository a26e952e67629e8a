/*
 * Drives the rotation-position adjustment step of a checklist by wrapping a
 * RotationPositionAdjustmentActivity and exposing its state to the view. The activity's current
 * adjustment state chooses the instruction text and the proceed label, and decides which commands
 * are enabled. Commands forward to the activity's async tower-move, reset, check and proceed
 * operations. Resetting the rotation adjustment first asks the user through a yes/no confirmation.
 * Whenever the activity raises PropertyChanged or this view model's validation errors change, the
 * dependent properties are re-announced and every command re-queries its guard, so bindings follow
 * the activity.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RotationPosition
{
    public class RotationPositionAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The same activity that is handed to the base class; every state read and operation goes
        /// through it, and the constructor subscribes to its PropertyChanged.
        /// </summary>
        private readonly RotationPositionAdjustmentActivity _activity;

        // Commands
        public DelegateCommand TowerUpAsyncCommand { get; }
        public DelegateCommand TowerDownAsyncCommand { get; }
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand ResetRotationAdjustmentAsyncCommand { get; }
        /// <summary>
        /// Raised by ResetXyAdjustment; whatever handles the request in the view returns the
        /// Confirmation, and its Confirmed flag decides whether the reset runs.
        /// </summary>
        public InteractionRequest<IConfirmation> ResetConfirmationRequest { get; }
        public DelegateCommand AdjustmentRepeatCommand { get; }
        public DelegateCommand CheckRotationPositionAdjustmentAsyncCommand { get; }

        // Properties
        public RotationPositionAdjustmentState ActRotationPositionAdjustmentState => _activity.ActRotationPositionAdjustmentState;
        /// <summary>
        /// These return the activity's own collections, so items added there reach bindings through
        /// the collections' change notifications.
        /// </summary>
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        /// <summary>
        /// Only used to swap the document reference shown in the running-state instruction.
        /// </summary>
        private bool IsPxDevice => _activity.IsPxDevice;

        public override Instruction Instruction
        {
            get
            {
                // Default reference, replaced for PX devices and inserted with string.Format into
                // the running and tower-moving instruction text.
                string reference = " PM_SOP_InMotion KF Oven_30412081.pdf";
                if( IsPxDevice ) reference = "Reverence to PX SOP Manual";

                // Maps each adjustment state to a title/hint pair; both failure states share one
                // correction-type instruction that only offers finishing.
                switch( ActRotationPositionAdjustmentState )
                {
                    case RotationPositionAdjustmentState.ReadyState:
                        return new Instruction( string.Format( InMotionText.RackTowerAdjustmentPreparation ),
                          InMotionText.ClickNextToStartTheAdjustment );

                    case RotationPositionAdjustmentState.ResetMechanicsState:
                        return new Instruction( InMotionText.ResetMechanics, InMotionText.PleaseWait );

                    case RotationPositionAdjustmentState.ResetRotationAdjustmentSate:
                        return new Instruction( InMotionText.ResetAdjustment, InMotionText.PleaseWait );

                    case RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState:
                    case RotationPositionAdjustmentState.ResetRotationAdjustmentFailedSate:
                        return new Instruction( InMotionText.ItsNotPossibleToContinue,
                          InMotionText.ClickFinishToEndTheTask, InstructionCharacter.correction );

                    // Running and tower-moving share the same text, so the instruction stays the
                    // same while the tower is stepped up or down.
                    case RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState:
                    case RotationPositionAdjustmentState.TowerMovingState:
                        return new Instruction( string.Format( InMotionText.AdjustTheRotatingPositionAccordinglyTheDocument,
                            reference ), InMotionText.ClickNextToSaveTheAdjustment );

                    case RotationPositionAdjustmentState.RotationPositionAdjustmentStartedState:
                        return new Instruction( InMotionText.PreparingTheAdjustment, InMotionText.PleaseWait );

                    case RotationPositionAdjustmentState.RotationPositionAdjustmentSaveState:
                        return new Instruction( InMotionText.SavingAdjustDate, InMotionText.PleaseWait );

                    case RotationPositionAdjustmentState.RotationPositionAdjustmentTestState:
                        return new Instruction( $"{InMotionText.ClickCheckAdjustment}\n{InMotionText.SelectPassedOrFailed}", $"{InMotionText.ClickRepeatToRepeatTheTask}\n{InMotionText.ClickFinishToEndTheTask}" );

                    case RotationPositionAdjustmentState.RotationPositionAdjustmentTestRunningState:
                        return new Instruction( InMotionText.TestIsRunning, InMotionText.PleaseWait );

                    // States not listed above, such as ReadyToFinishState or
                    // RotationPositionAdjustmentTestRepeatState, fall back on the checklist state.
                    // Outside Started, ReadyToFinish and Finished the getter throws
                    // ArgumentOutOfRangeException, and any binding reading Instruction receives
                    // that exception.
                    default:
                        var checklistState = _activity.State;
                        if( checklistState == ChecklistActivityState.Started ||
                            checklistState == ChecklistActivityState.ReadyToFinish ||
                            checklistState == ChecklistActivityState.Finished )
                        {
                            return new Instruction( InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask );
                        }
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="activity"></param>
        public RotationPositionAdjustmentActivityViewModel( RotationPositionAdjustmentActivity activity ) : base( activity )
        {
            _activity = activity;
            // The lambdas become async void, so the command returns at the first await and does
            // not wait for the move; both tower commands are enabled only in the running state.
            TowerUpAsyncCommand = new DelegateCommand( async () => await _activity.MoveTowerStepUpAsync(), CanDo );
            TowerDownAsyncCommand = new DelegateCommand( async () => await _activity.MoveTowerStepDownAsync(), CanDo );
            // Both reset commands are enabled only in ReadyState.
            ResetMechanicsAsyncCommand = new DelegateCommand( async () => await _activity.ResetMechanicsAsync(), IsReadyToReset );
            ResetRotationAdjustmentAsyncCommand = new DelegateCommand( async () => await ResetXyAdjustment(), IsReadyToReset );
            AdjustmentRepeatCommand = new DelegateCommand( RepeatAdjustment, CanAdjustmentRepeat );
            ResetConfirmationRequest = new InteractionRequest<IConfirmation>();

            CheckRotationPositionAdjustmentAsyncCommand = new DelegateCommand( async () => await _activity.CheckRotationPositionAdjustmentAsync(), CanCheck );

            _activity.PropertyChanged += _activity_PropertyChanged;
            // Needed because CanProceed and CanAdjustmentRepeat also depend on HasErrors, which
            // changes without any activity property changing.
            ErrorsChanged += ViewModelErrorsChanged;
        }

        /// <summary>
        /// Raise hands the request to the view and returns. The callback runs once the user
        /// answers, and the activity reset happens only when the answer is confirmed.
        /// </summary>
        private async Task ResetXyAdjustment()
        {
            try
            {
                ResetConfirmationRequest.Raise(
                   new Confirmation( Confirmation.ConfirmationMode.YesNo )
                   {
                       Title = InMotionText.ResetRotationAdjustment,
                       Content = InMotionText.DoYouReallyWantToResetTheRotationAdjustment
                   },
                  async r =>
                  {
                      if( r.Confirmed )
                      {
                          await _activity.ResetRotationAdjustmentAsync();
                      }
                  } );
                // The awaited task is already complete, so this method finishes without waiting
                // for the user's answer or the reset.
                await Task.FromResult( 0 );
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// e.PropertyName is ignored, so any change on the activity refreshes the instruction,
        /// state, results, label and all command guards together.
        /// </summary>
        private void _activity_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            RaisePropertyChanged( nameof( Instruction ) );
            RaisePropertyChanged( nameof( ActRotationPositionAdjustmentState ) );
            RaisePropertyChanged( nameof( ResultsList ) );
            RaisePropertyChanged( nameof( ProceedLabel ) );

            // Raising CanExecuteChanged makes WPF call CanProceed and the other guard methods
            // again with the new state.
            ProceedCommand.RaiseCanExecuteChanged();
            TowerUpAsyncCommand.RaiseCanExecuteChanged();
            TowerDownAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            ResetRotationAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            CheckRotationPositionAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            AdjustmentRepeatCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Same refresh as for activity changes, since validation errors alter the result of
        /// CanProceed and CanAdjustmentRepeat.
        /// </summary>
        private void ViewModelErrorsChanged( object sender, DataErrorsChangedEventArgs e )
        {
            RaisePropertyChanged( nameof( Instruction ) );
            RaisePropertyChanged( nameof( ActRotationPositionAdjustmentState ) );
            RaisePropertyChanged( nameof( ResultsList ) );
            RaisePropertyChanged( nameof( ProceedLabel ) );

            ProceedCommand.RaiseCanExecuteChanged();
            TowerUpAsyncCommand.RaiseCanExecuteChanged();
            TowerDownAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            CheckRotationPositionAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            AdjustmentRepeatCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The state is written before Proceed is called, so the activity's Proceed runs with
        /// RotationPositionAdjustmentTestRepeatState as its current state. Exceptions from Proceed
        /// are discarded here.
        /// </summary>
        private async void RepeatAdjustment()
        {
            _activity.ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.RotationPositionAdjustmentTestRepeatState;
            try
            {
                await _activity.Proceed();
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Both resets are allowed only before the adjustment has started.
        /// </summary>
        private bool IsReadyToReset()
        {
            return ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyState;
        }

        /// <summary>
        /// Tower stepping is allowed only while the operator is adjusting, not while the tower is
        /// already moving.
        /// </summary>
        private bool CanDo()
        {
            return ActRotationPositionAdjustmentState ==
                RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState;
        }

        /// <summary>
        /// The check is offered only in the test state, where the instruction asks the user to
        /// click check and pick passed or failed.
        /// </summary>
        private bool CanCheck()
        {
            return ActRotationPositionAdjustmentState ==
                RotationPositionAdjustmentState.RotationPositionAdjustmentTestState;
        }

        /// <summary>
        /// Async void override: it returns to the caller at the first await, and a failure in the
        /// activity's Proceed is discarded, so any error shows up only through the activity's
        /// state.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Six states enable proceeding, and only when HasErrors is false. For example, in
        /// TowerMovingState ProceedLabel still shows Next, but this returns false, so the button
        /// stays disabled until the move returns the state to running.
        /// </summary>
        public override bool CanProceed()
        {
            bool enable =
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyState ||
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState ||
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyToFinishState ||
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState ||
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ResetRotationAdjustmentFailedSate ||
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentTestState;
            return enable && HasErrors == false;
        }

        /// <summary>
        /// Repeat is offered after a failed adjustment or in the test state, again only when
        /// HasErrors is false.
        /// </summary>
        private bool CanAdjustmentRepeat()
        {
            bool enable =
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState ||
                ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentTestState;
            return enable && HasErrors == false;
        }

        /// <summary>
        /// Five states label the proceed button Next; every other state, including the test state
        /// where proceeding is enabled, uses the base class label.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if( ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyState ||
                    ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState ||
                    ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyToFinishState ||
                    ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState ||
                    ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.TowerMovingState )
                {
                    return global::PRIRONOR.Lars3.Properties.Text.Next;
                }

                return base.ProceedLabel;
            }
        }
    }
}
