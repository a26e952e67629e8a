/*
 * Exposes TowerAdjustmentActivity to the view by mapping the activity's adjustment state to an
 * instruction, a proceed label and button enablement, and by wrapping the activity's steps in
 * commands. Every PropertyChanged from the activity re-raises the dependent view properties and
 * re-evaluates all commands, so the UI follows the activity's state machine. The beaker height is
 * edited as text and converted to and from the activity's uint? property. Resetting the adjustment
 * goes through a confirmation popup and runs only when the user confirms.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.Tower
{
    public class TowerAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// reference to the activity
        /// </summary>
        private readonly TowerAdjustmentActivity _activity;
       
        /// <summary>
        /// Intaraction request to call the Confirmation Dialog
        /// </summary>
        public InteractionRequest<IConfirmation> ResetConfirmationRequest { get; private set; }

        /// <summary>
        /// Like the other three step commands, this one is enabled only in ReadyState through
        /// CanDo.
        /// </summary>
        public DelegateCommand StartZAdjustmentAsyncCommand { get; private set; }

        public DelegateCommand SaveZAdjustmentAsyncCommand { get; private set; }

        public DelegateCommand ResetMechanicsAsyncCommand { get; private set; }
        public DelegateCommand ResetZAdjustmentAsyncCommand { get; private set; }

        /// <summary>
        /// Read straight from the activity; the view learns of changes through the re-raise in
        /// _activity_PropertyChanged.
        /// </summary>
        public TowerAdjustmentState ActTowerAdjustmentState => _activity.ActTowerAdjustmentState;
            
        /// <summary>
        /// List to save the step result
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        /// <summary>
        /// List to save the error report returned from Instrument
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        /// <summary>
        /// UX controll the task process
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // States without a case fall to the activity's State: StartZAdjustmentFailedState,
                // for example, shows the test-button text while the activity is Started, and the
                // getter throws ArgumentOutOfRangeException for any activity state other than
                // Started, Finished or ReadyToFinish.
                switch (ActTowerAdjustmentState)
                {
                    case TowerAdjustmentState.ReadyState:
                        return new Instruction(
                              InMotionText.RackTowerAdjustmentPreparation,
                              InMotionText.ClickNextToStartTheAdjustment
                              );
                    case TowerAdjustmentState.ResetMechanicsState:
                        return new Instruction(
                            InMotionText.ResetMechanics,
                            InMotionText.PleaseWait
                            );
                    case TowerAdjustmentState.MountRackState:
                        return new Instruction(
                            InMotionText.PleaseMountTheRack,
                            InMotionText.ClickNextToContinue,
                            InstructionCharacter.Warning
                            );

                    // Shown after any fatal step; the next Proceed resets the mechanics and
                    // finishes the activity.
                    case TowerAdjustmentState.FatalZAdjustmentError:
                        return new Instruction(
                            InMotionText.ItsNotPossibleToContinue,
                            InMotionText.ClickNextInstruction,
                            InstructionCharacter.StopError
                            );
                    case TowerAdjustmentState.ReadyToFinishState:
                        return new Instruction(
                            InMotionText.TowerAdjustmentDone,
                            InMotionText.ClickFinishToEndTheTask
                            );
                    case TowerAdjustmentState.ResetZAdjustmentState:
                        return new Instruction(
                            InMotionText.ResetTowerAdjustment,
                            InMotionText.PleaseWait
                            );
                        
                    // Stays visible when the start command is used on its own; during Proceed the
                    // beaker moves replace this state right away.
                    case TowerAdjustmentState.StartZAdjustmentDoneState:
                        return new Instruction(
                           InMotionText.TowerAdjustmentInProgress,
                           InMotionText.ClickNextToContinue);

                    case TowerAdjustmentState.StartZAdjustmentState:
                    case TowerAdjustmentState.SaveZAdjustmentState:
                    case TowerAdjustmentState.RunZAdjustmentState:
                        return new Instruction(
                           InMotionText.TowerAdjustmentInProgress,
                           InMotionText.PleaseWait);

                    default:
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.Finished:
                            case ChecklistActivityState.ReadyToFinish:
                                return new Instruction(
                                    InMotionText.ClickTheTestButton,
                                    InMotionText.ClickFinishToEndTheTask);

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        /// <summary>
        /// Text form of the activity's BeakerHeight, linked to it in the constructor.
        /// </summary>
        public string BeakerHeight
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        public TowerAdjustmentActivityViewModel(TowerAdjustmentActivity activity) : base(activity)
        {
            _activity = activity;

            StartZAdjustmentAsyncCommand = new DelegateCommand(async () => await _activity.StartZAdjustmentAsync(), CanDo);

            SaveZAdjustmentAsyncCommand = new DelegateCommand(async () => await _activity.SaveZAdjustmentAsync(), CanDo);

            // Text typed into BeakerHeight is converted by IntFromString before it reaches the
            // activity, and the activity's value is shown through ToString.
            RegisterProperty<uint?, string>(_activity, nameof(BeakerHeight), IntFromString, i => i.ToString());

            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanDo);

            //Create Interaction Request for Popup
            ResetConfirmationRequest = new InteractionRequest<IConfirmation>();
            ResetZAdjustmentAsyncCommand = new DelegateCommand(async () => await ResetZAdjustment(), CanDo);

            // listen to changes in the activity
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private uint? IntFromString(string stringValue)
        {
            // NumberStyles.Any with the invariant culture accepts surrounding spaces and a comma
            // as thousands separator, so " 1,000 " gives 1000; empty or non-numeric text gives
            // null, which the activity's setter rejects.
            if (uint.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out uint value))
                return value;

            return null;
        }

        /// <summary>
        /// Update UI if activity properties has changed
        /// </summary>
        private void _activity_PropertyChanged(object sender,
                                                        PropertyChangedEventArgs e)
        {
            // automatically all bound to the instruction property will be updated
            RaisePropertyChanged(nameof(Instruction));
            // now get the new state form the activity and update the dependend view-model properties
            RaisePropertyChanged(nameof(ActTowerAdjustmentState));
            // ResultsList, ProceedLabel and BeakerHeight are re-raised on every activity change,
            // whichever property changed, so the view reads them again each time.
            RaisePropertyChanged(nameof(ResultsList));

            RaisePropertyChanged(nameof(ProceedLabel));

            RaisePropertyChanged(nameof(BeakerHeight));

            //update state of all Buttons
            ProceedCommand.RaiseCanExecuteChanged();
            // The four step commands use CanDo, so after this they are enabled exactly when the
            // activity is in ReadyState.
            StartZAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            SaveZAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ResetZAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Condition function for all Buttons of the 
        /// use case Rack Tower Adjustment
        /// </summary>
        private bool CanDo()
        {
            // All four step commands share this check, so none of them can start while another
            // step runs or after a fatal error.
            return ActTowerAdjustmentState == TowerAdjustmentState.ReadyState; 
        }

        /// <summary>
        /// Execute Start Proceed Func for use case Tower Adjustment
        /// </summary>
        public override async void Proceed()
        {
            // Proceed is async void, so an exception could not reach a caller; any failure from
            // the activity is swallowed here, and the view shows whatever state the activity last
            // set.
            try
            {
                await _activity.Proceed();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Condition function for Proceed Button in XAML
        /// </summary>
        /// <returns></returns>
        public override bool CanProceed()
        {
            // StartZAdjustmentDoneState, FatalZAdjustmentError and ReadyToFinishState allow
            // proceeding because the activity's Proceed finishes from them; while a step is
            // running none of the listed states is set, so Proceed is disabled, and HasErrors
            // being true blocks it as well.
            return (ActTowerAdjustmentState == TowerAdjustmentState.ReadyState
                    || ActTowerAdjustmentState == TowerAdjustmentState.MountRackState
                    || ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError
                    || ActTowerAdjustmentState == TowerAdjustmentState.ReadyToFinishState
                    || ActTowerAdjustmentState == TowerAdjustmentState.StartZAdjustmentDoneState
                   )
                    && !HasErrors;
        }

        /// <summary>
        /// Manage Proceed Title in XAML depens on the state of the process for use case Tower Adjustment
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                // ReadyToFinishState is not listed, so the last step shows the base label instead
                // of Next.
                if (ActTowerAdjustmentState == TowerAdjustmentState.ReadyState
                    || ActTowerAdjustmentState == TowerAdjustmentState.StartZAdjustmentDoneState
                    || ActTowerAdjustmentState == TowerAdjustmentState.StartZAdjustmentDoneState
                    || ActTowerAdjustmentState == TowerAdjustmentState.MountRackState
                    || ActTowerAdjustmentState == TowerAdjustmentState.ResetMechanicsState
                    || ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError)
                    return PRIRONOR.Lars3.Properties.Text.Next;

                
                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// Resset the Zadjustment after the Start the Process
        /// </summary>
        private async Task ResetZAdjustment()
        {
           
              try
            {

              // The callback runs the activity's reset only when r.Confirmed is true, and its own
              // catch swallows any failure of the reset.
              ResetConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.OkCancel)
              {
                  Title = InMotionText.ResetTowerAdjustment,
                  Content = InMotionText.DoYouReallyWantToResetTheTowerAdjustment
              },
                   async r =>
                   {
                       try
                       {
                           if (r.Confirmed)
                           {
                               await _activity.ResetZAdjustmentAsync();
                           }
                       }
                       catch (Exception)
                       {
                           //ignore
                       }
                   }
                   );

              // Raise returns right away and the confirmed reset runs in the callback. This await
              // only satisfies the async signature, so failures inside the callback are handled
              // there.
              await Task.FromResult(0);
        }
        catch (Exception)
            {
                //ignore
            }
                  
        }
    }
}
