/*
 * Binds a service date activity to the view with validation. LastServiceDate and NextServiceDate
 * are registered with the validatable base against the activity's properties of the same name, and
 * NextServiceDate is declared dependent on LastServiceDate with ServiceDateException as the
 * associated type. The instruction is rebuilt whenever the activity's State changes. Proceed is
 * enabled only in ReadyState while there are no validation errors. Proceed runs Finish, publishes
 * ConnectionRequiredEvent on connector errors, and otherwise shows a red busy instruction and logs
 * the error.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceDateActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        
        protected readonly ServiceDateActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public string Name => _activity.Name;

        /// <summary>
        /// Virtual so a subclass can replace the ready-state prompt; it is read only when State
        /// becomes ReadyState.
        /// </summary>
        protected virtual string ServiceDateInstruction => Text.ServiceDateInstruction;

        public ServiceDateActivityState ServiceDateActivityState => _activity.State;

        /// <summary>
        /// Not set in the constructor, so it stays null until the first State change or a failed
        /// Proceed.
        /// </summary>
        public Instruction Instruction { get; protected set; }

        public DelegateCommand ProceedCommand { get; }

        public ServiceDateActivityViewModel(ServiceDateActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
            _eventNotifier = eventNotifier ?? throw new ArgumentNullException(nameof(eventNotifier));

            // CanProceed depends on HasErrors, so every validation change re-evaluates the
            // command.
            ErrorsChanged += ServiceDateActivityViewModel_ErrorsChanged;
            _activity.PropertyChanged += _activity_PropertyChanged;

            RegisterProperty<DateTime>(_activity, nameof(ServiceDateActivity.LastServiceDate));
            RegisterProperty<DateTime>(_activity, nameof(ServiceDateActivity.NextServiceDate));
            // Declares NextServiceDate as dependent on LastServiceDate, with ServiceDateException
            // given as the associated type.
            RegisterPropertyDependency(nameof(ServiceDateActivity.LastServiceDate), nameof(ServiceDateActivity.NextServiceDate), typeof(ServiceDateException));

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
        }

        /// <summary>
        /// Only State changes are handled; changes to the date properties are ignored here.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update instruction in case the state changes
            if (e.PropertyName == nameof(_activity.State))
            {
                switch(_activity.State)
                {
                    case ServiceDateActivityState.IdleState:
                    // The idle state shows an empty instruction rather than leaving the previous
                    // one.
                    Instruction = new Instruction("");
                    break;

                    case ServiceDateActivityState.ReadyState:
                    Instruction = new Instruction(ServiceDateInstruction, Text.ServiceDateSubinstruction);
                    break;

                    case ServiceDateActivityState.LoadDateState:
                    Instruction = new Instruction(Text.DownloadingDataInstruction, Text.PleaseWait);
                    break;

                    case ServiceDateActivityState.ErrorState:
                    Instruction = new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.BalanceRed);
                    break;

                    default:
                    // An unknown state throws inside the PropertyChanged handler, so the exception
                    // reaches whatever raised the activity's event.
                    throw new ArgumentOutOfRangeException();

                }

                // The command is re-checked here because CanProceed requires ReadyState. For
                // example, a move to LoadDateState disables Proceed even with no errors.
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ServiceDateActivityState));
            }
        }

        private void ServiceDateActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        public DateTime LastServiceDate
        {
            get { return GetProperty<DateTime>(nameof(LastServiceDate)); }
            set { SetProperty(nameof(LastServiceDate), value); }
        }

        public DateTime NextServiceDate
        {
            get { return GetProperty<DateTime>(nameof(NextServiceDate)); }
            set { SetProperty(nameof(NextServiceDate), value); }
        }

        /// <summary>
        /// This is async void, so all failures from Finish must be handled here and cannot reach
        /// the command.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                await _activity.Finish();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch(Exception ex)
            {
                // Only the instruction changes; the activity state stays as it was, so the red
                // text remains until the next State change replaces it.
                Instruction = new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.BalanceRed);
                RaisePropertyChanged(nameof(Instruction));

                Logger.Error(ex);
            }
        }

        private bool CanProceed()
        {
            // Example: ReadyState with no errors enables the command; ReadyState with a date
            // error, or any other state, disables it.
            return !HasErrors && _activity.State == ServiceDateActivityState.ReadyState;
        }
    }
}
