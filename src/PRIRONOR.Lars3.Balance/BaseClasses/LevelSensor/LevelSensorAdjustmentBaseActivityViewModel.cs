/*
 * A view model that presents a level sensor adjustment activity to a view. It reads the activity's
 * state, checklist, options and name straight through, and turns the current state into
 * instruction text, a proceed label, visibility flags and command availability. It subscribes to
 * the activity's PropertyChanged and re-raises the derived properties and command checks, so the
 * view refreshes whenever the activity moves on. Reaching InstrumentInclinationAdjusted starts the
 * activity's post adjustment. User actions run as async void methods that publish a
 * ConnectionRequiredEvent on ConnectorException and log any other exception, so none propagates.
 */
namespace PRIRONOR.Lars3.Balance.BaseClasses.LevelSensor
{
    using PRIRONOR.Lars3.Connector;
    using PRIRONOR.Lars3.Logging;
    using PRIRONOR.Lars3.Style.Controls;
    using Style;
    using Prism.Commands;
    using Prism.Interactivity.InteractionRequest;
    using Properties;
    using System;
    using System.ComponentModel;


    public class LevelSensorAdjustmentBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly LevelSensorAdjustmentBaseActivity _activity;
        private readonly IEventNotifier _eventNotifier;
        /// <summary>
        /// Static, so one logger is shared by every instance; it receives the exceptions that the
        /// async void handlers below cannot rethrow.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        public string Name
        {
            get { return _activity.Name; }
        }

        public LevelSensorAdjustmentState State
        {
            get { return _activity.State; }
        }

        public System.Collections.Generic.IEnumerable<Lars3.Activity.Checklist.IChecklistItem> Checklist
        {
            get { return _activity.Checklist; }
        }

        public System.Collections.Generic.IEnumerable<Lars3.Activity.Checklist.IChecklistItemOption> ChecklistOptions
        {
            get { return _activity.ChecklistOptions; }
        }

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand TurnOnLightCommand { get; }

        public DelegateCommand TurnOffLightCommand { get; }

        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

        public string Remark
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Proceed is allowed without conditions in the awaiting states and in InstrumentBusy. In
        /// InstrumentLeveled or InstrumentInclined it also needs unsaved data on the activity and
        /// no validation errors here: for example, InstrumentLeveled with HasUnsavedData true but
        /// an error on Remark returns false. Any other state, including
        /// InstrumentInclinationAdjusted, returns false.
        /// </summary>
        public bool CanProceed()
        {
            if (_activity.State == LevelSensorAdjustmentState.AwaitingStart ||
                _activity.State == LevelSensorAdjustmentState.AwaitingInclineInstrument ||
                _activity.State == LevelSensorAdjustmentState.AwaitingLevelInstrument ||
                _activity.State == LevelSensorAdjustmentState.InstrumentBusy)
                return true;

            if ((_activity.State == LevelSensorAdjustmentState.InstrumentLeveled ||
                _activity.State == LevelSensorAdjustmentState.InstrumentInclined) &&
                _activity.HasUnsavedData && !HasErrors) 
                return true;
            
            return false;
        }

        /// <summary>
        /// Written as a list of blocked states, so every state not named here, including
        /// Initializing's neighbours such as InstrumentBusy or any added later, allows a reset.
        /// </summary>
        public bool CanReset()
        {
            return _activity.State != LevelSensorAdjustmentState.Initializing &&
                _activity.State != LevelSensorAdjustmentState.AwaitingModeSwitch &&
                _activity.State != LevelSensorAdjustmentState.SwitchingMode &&
                _activity.State != LevelSensorAdjustmentState.AwaitingStart &&
                _activity.State != LevelSensorAdjustmentState.PreAdjusting &&
                _activity.State != LevelSensorAdjustmentState.ReadingInclinedInstrument &&
                _activity.State != LevelSensorAdjustmentState.ReadingLeveledInstrument;
        }
        
        /// <summary>
        /// True only in the three result states, the same ones that map to the adjusted instruction
        /// below.
        /// </summary>
        public bool UserFeedbackVisible
        {
            get
            {
                return (_activity.State == LevelSensorAdjustmentState.InstrumentInclinationAdjusted ||
                        _activity.State == LevelSensorAdjustmentState.InstrumentLeveled ||
                        _activity.State == LevelSensorAdjustmentState.InstrumentInclined);
            }
        }

        /// <summary>
        /// The light commands have no can-execute predicate of their own, so the view must bind to
        /// this flag to restrict them to AwaitingStart and the two result states.
        /// </summary>
        public bool CanTurnLevelLightsOnOrOff
        {
            get { return (_activity.State == LevelSensorAdjustmentState.AwaitingStart ||
                        _activity.State == LevelSensorAdjustmentState.InstrumentLeveled ||
                        _activity.State == LevelSensorAdjustmentState.InstrumentInclined);
            }
        }

        /// <summary>
        /// Builds a new Instruction on every read. Initializing and any state not listed fall to
        /// the default, which shows an empty instruction.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case LevelSensorAdjustmentState.AwaitingModeSwitch:
                        return new Instruction(Properties.Text.AwaitingModeSwitchInstruction);
                    case LevelSensorAdjustmentState.SwitchingMode:
                        return new Instruction(Properties.Text.SwitchingToServiceModeInstruction);
                    case LevelSensorAdjustmentState.AwaitingStart:
                        return new Instruction(Properties.Text.LevelSensorAdjustmentLevelInstrumentInstruction,
                                               Properties.Text.StartAdjustmentInstruction);
                    case LevelSensorAdjustmentState.PreAdjusting:
                    case LevelSensorAdjustmentState.ReadingInclinedInstrument:
                    case LevelSensorAdjustmentState.ReadingLeveledInstrument:
                        return new Instruction(Properties.Text.PleaseWait);
                    case LevelSensorAdjustmentState.AwaitingInclineInstrument:
                        return new Instruction(Properties.Text.LevelSensorAdjustmentInclineInstrumentInstruction,
                                               Properties.Text.ConfirmWithNextInstruction);
                    case LevelSensorAdjustmentState.AwaitingLevelInstrument:
                        return new Instruction(Properties.Text.LevelSensorAdjustmentLevelInstrumentInstruction,
                                               Properties.Text.ConfirmWithNextInstruction);
                    case LevelSensorAdjustmentState.InstrumentInclinationAdjusted:
                    case LevelSensorAdjustmentState.InstrumentLeveled:
                    case LevelSensorAdjustmentState.InstrumentInclined:
                        return new Instruction(Properties.Text.LevelSensorAdjustmentInstrumentAdjustedInstruction);
                    case LevelSensorAdjustmentState.InstrumentBusy:
                        return new Instruction(
                            Properties.Text.InstrumentBusyError, 
                            Lars3.Balance.Properties.Text.InstrumentBusyInstruction,
                            InstructionCharacter.Error);
                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        /// <summary>
        /// The states not listed here, such as PreAdjusting, the reading states and the awaiting
        /// incline or level states, fall through to Next. InstrumentBusy shows Finish, and
        /// CanProceed allows it unconditionally.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case LevelSensorAdjustmentState.Initializing:
                    case LevelSensorAdjustmentState.AwaitingModeSwitch:
                    case LevelSensorAdjustmentState.SwitchingMode:
                    case LevelSensorAdjustmentState.AwaitingStart:
                        return Lars3.Properties.Text.Start;
                    case LevelSensorAdjustmentState.InstrumentInclinationAdjusted:
                    case LevelSensorAdjustmentState.InstrumentLeveled:
                    case LevelSensorAdjustmentState.InstrumentInclined:
                    case LevelSensorAdjustmentState.InstrumentBusy:
                        return Lars3.Properties.Text.Finish;
                }

                return Lars3.Properties.Text.Next;
            }
        }

        public LevelSensorAdjustmentBaseActivityViewModel(LevelSensorAdjustmentBaseActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException("activity");
            if (eventNotifier == null) throw new ArgumentNullException("eventNotifier");
            
            _activity = activity;
            // Every derived property here is computed from the activity on each read, so this
            // subscription is the only way the view learns about changes.
            _activity.PropertyChanged += _activity_PropertyChanged;
            _eventNotifier = eventNotifier;

            // DelegateCommand only re-evaluates CanProceed and CanReset when
            // RaiseCanExecuteChanged is called, which the handlers below do on state, checklist
            // and error changes.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            TurnOnLightCommand = new DelegateCommand(TurnOnLevelLight);
            TurnOffLightCommand = new DelegateCommand(TurnOffLevelLight);

            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();

            // Validation errors on this view model feed into CanProceed, so any change to them
            // must refresh the proceed command.
            ErrorsChanged += ActivityViewModel_ErrorsChanged;

            // Links the Remark property to the activity's property of the same name through the
            // base class; the activity's own Remark notifications are forwarded in the handler
            // below.
            RegisterProperty<string>(_activity, "Remark");
        }

        private void ActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// async void because it is an event handler; an exception thrown by
        /// StartPostAdjustmentAsync is caught and handled here.
        /// </summary>
        private async void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // State drives Instruction, ProceedLabel, both flags and both commands, so each of
                // them is re-raised together here.
                case "State":
                    ProceedCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged("Instruction");
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("ProceedLabel");
                    RaisePropertyChanged("CanTurnLevelLightsOnOrOff");
                    RaisePropertyChanged("UserFeedbackVisible");
                    // Post adjustment starts each time State changes to
                    // InstrumentInclinationAdjusted. Because this handler is async void, later
                    // state changes can arrive while that call is still being awaited.
                    if (_activity.State == LevelSensorAdjustmentState.InstrumentInclinationAdjusted)
                    {
                        try
                        {
                            await _activity.StartPostAdjustmentAsync();
                        }
                        catch (ConnectorException) { _eventNotifier.Publish(new ConnectionRequiredEvent()); }
                        catch (Exception ex) { Logger.Error(ex); }
                    }

                    break;
                // The checklist's contents affect whether the activity has unsaved data, so the
                // proceed command is rechecked as well as the view being refreshed.
                case "Checklist":
                    ProceedCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged("Checklist");
                    break;
                case "Remark":
                    RaisePropertyChanged("Remark");
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Called by the light commands without a state check; the view is expected to gate them
        /// with CanTurnLevelLightsOnOrOff.
        /// </summary>
        private async void TurnOnLevelLight()
        {
            try
            {
               await _activity.TurnOnLevelLight();
            }
            catch (ConnectorException) { _eventNotifier.Publish(new ConnectionRequiredEvent()); }
            catch (Exception ex) { Logger.Error(ex); }
        }

        private async void TurnOffLevelLight()
        {
            try
            {
                await _activity.TurnOffLevelLight();
            }
            catch (ConnectorException) { _eventNotifier.Publish(new ConnectionRequiredEvent()); }
            catch (Exception ex) { Logger.Error(ex); }
        }


        /// <summary>
        /// Exceptions from Proceed are caught and handled here.
        /// </summary>
        public async void Proceed()
        {
            // Public and async void, so callers cannot await completion; all failures end here as
            // an event or a log entry.
            try
            {
                await _activity.Proceed();
            }
            catch (ConnectorException) { _eventNotifier.Publish(new ConnectionRequiredEvent()); }
            catch (Exception ex) { Logger.Error(ex); }
        }

        private void Reset()
        {
            try
            {
                // With unsaved data the reset waits for a yes/no confirmation, and the callback
                // does nothing unless it is confirmed. Without unsaved data it resets at once.
                // Both paths reset the activity first, then call ResetToModelValues.
                if (_activity.HasUnsavedData)
                {
                    CancelConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.YesNo)
                    {
                        Title = Lars3.Properties.Text.CancelConfirmationTitle,
                        Content = Lars3.Properties.Text.CancelConfirmationMessage
                    }, r =>
                    {
                        if (!r.Confirmed) return;
                        _activity.Reset();
                        ResetToModelValues();
                    });
                }
                else
                {
                    _activity.Reset();
                    ResetToModelValues();
                }
            }
            catch (Exception ex) { Logger.Error(ex); }
        }

        /// <summary>
        /// Fixed to false; this activity exposes a single-item layout to the view.
        /// </summary>
        public bool HasMultipleItems
        {
            get { return false; }
        }
    }
}
