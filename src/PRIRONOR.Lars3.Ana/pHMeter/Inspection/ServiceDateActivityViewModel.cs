/*
 * Exposes a ServiceDateActivity to the view. The two service dates go through the base class's
 * registered properties, and the instruction text and the proceed button's enabled state come from
 * the activity's State and ErrorState. Property changes raised by the activity are passed on as
 * changes of Instruction and ServiceDateActivityState. Changes in validation errors re-evaluate
 * the proceed command. Proceeding runs the activity's Finish: a connector failure becomes a
 * published connection-required event, and any other exception is logged.
 */
using Prism.Commands;
using System;
using System.ComponentModel;

using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Ana.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using Native = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    public class ServiceDateActivityViewModel : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// Logger using an implementation-independent interface
        /// </summary>
        private static readonly ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();
        
        /// <summary>
        /// The corresponding activity
        /// </summary>
        private readonly ServiceDateActivity _activity;

        /// <summary>
        /// Event publishing/subscribing services provided by the UI framework
        /// </summary>
        private readonly IEventNotifier _eventNotifier;

        public string Name
        {
            get { return _activity.Name; }
        }

        /// <summary>
        /// Instruction for service date
        /// </summary>
        /// <remarks>This may depend on the variant, hence allow the derived classes to overwrite it</remarks>
        protected virtual string ServiceDateInstruction
        {
            get
            {
                // HasNextServiceDate is only known once activation has queried the device.
                // Activation sets State afterwards, and the State relay re-raises Instruction, so
                // the matching text is picked up then.
                if (!HasNextServiceDate)
                {
                    return Native.ServiceDateTodayOnlyInstruction;
                }
                return Native.ServiceDateInstruction;
            }
        }

        public ServiceDateActivityState ServiceDateActivityState
        {
            get { return _activity.State; }
        }
        public bool HasNextServiceDate
        {
            get { return _activity.HasNextServiceDate; }
        }
        /// <summary>
        /// Instruction shown for the current state of the activity
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case ServiceDateActivityState.IdleState:
                        return new Instruction("");
                    case ServiceDateActivityState.ReadyState:
                        // Finish resets ErrorState to NoError. When a date is rejected, it sets
                        // the matching error and returns to ReadyState, so a failed save shows
                        // here instead of the normal instruction. The last date is checked first
                        // because Finish only tries the next date when the last one succeeded.
                        if (_activity.ErrorState == ServiceDateErrorState.InvalidLastServiceDate)
                        {
                            return new Instruction(AnaText.InvalidTodayServiceDate, InstructionCharacter.ExclamationPoint);
                        }
                        if (_activity.ErrorState == ServiceDateErrorState.InvalidNextServiceDate)
                        {
                            return new Instruction(AnaText.InvalidNextServiceDate, InstructionCharacter.ExclamationPoint);
                        }

                        return new Instruction(ServiceDateInstruction, Native.ServiceDateSubinstruction);

                    case ServiceDateActivityState.LoadDateState:
                        return new Instruction(Native.DownloadingDataInstruction, Native.PleaseWait);
                    case ServiceDateActivityState.SetToUserModeState:
                        return new Instruction(Native.SwitchingToUserModeInstruction);
                    // The activity enters Error when activation throws, for example when the core
                    // is not connected. The date errors are checked here too; otherwise the
                    // instrument busy text is shown.
                    case ServiceDateActivityState.Error:
                        if (_activity.ErrorState == ServiceDateErrorState.InvalidLastServiceDate
                            || _activity.ErrorState == ServiceDateErrorState.InvalidNextServiceDate)
                        {
                            return new Instruction(Native.InvalidDate, InstructionCharacter.ExclamationPoint);
                        }
                        return new Instruction(Native.InstrumentBusyError, Native.InstrumentBusyInstruction, InstructionCharacter.ExclamationPoint);
                    default:
                        return new Instruction("");
                }
            }
        }


        
        /// <summary>
        /// Command for the continue step button
        /// </summary>
        public DelegateCommand ProceedCommand { get; }

        public ServiceDateActivityViewModel(ServiceDateActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");
            if (eventNotifier == null)
                throw new ArgumentNullException("eventNotifier");
            _activity = activity;
            _eventNotifier = eventNotifier;
            // Validation errors decide CanProceed, so each change in them must refresh the
            // command.
            ErrorsChanged += ServiceDateActivityViewModel_ErrorsChanged;
            _activity.PropertyChanged += _activity_PropertyChanged;
            RegisterProperty<DateTime>(_activity, "LastServiceDate");
            RegisterProperty<DateTime>(_activity, "NextServiceDate");
            // Links the two dates for validation together with ServiceDateException, which the
            // activity's setters throw when the next date would not be after the last date.
            RegisterPropertyDependency("LastServiceDate", "NextServiceDate",
                typeof(ServiceDateException));
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // State drives both CanProceed and Instruction. For example, moving to LoadDateState
            // during Finish disables the button and shows the downloading text.
            if (e.PropertyName == "State")
            {
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("ServiceDateActivityState");
            }
            // The activity's date setters clear a matching date ErrorState without raising a
            // change for it, so a date change is the cue to rebuild the instruction.
            if (e.PropertyName == "LastServiceDate")
            {
                RaisePropertyChanged("Instruction");
            }
            if (e.PropertyName == "NextServiceDate")
            {
                RaisePropertyChanged("Instruction");
            }
        }

        private void ServiceDateActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Shortcut to the activity's LastServiceDate for bindings
        /// </summary>
        public DateTime LastServiceDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Shortcut to the activity's NextServiceDate for bindings
        /// </summary>
        public DateTime NextServiceDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }
        
        /// <summary>
        /// Triggered by the continue command to finish the activity
        /// </summary>
        private async void Proceed()
        {
            // Proceed is async void and nothing awaits it, so these handlers are the only place an
            // exception from Finish is dealt with.
            try
            {
                await _activity.Finish();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish<ConnectionRequiredEvent>(new ConnectionRequiredEvent());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Indicates whether the activity can be finished
        /// </summary>
        private bool CanProceed()
        {
            // Enabled only with no validation errors and in ReadyState. While Finish runs, the
            // state is LoadDateState, so the button cannot start a second save.
            return !HasErrors && _activity.State == ServiceDateActivityState.ReadyState;
        }
    }
}
