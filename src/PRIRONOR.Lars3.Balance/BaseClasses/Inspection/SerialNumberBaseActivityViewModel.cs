/*
 * Exposes a SerialNumberBaseActivity to the view. It mirrors the activity's editable serial
 * numbers as validatable properties, maps the activity's State to an instruction text, and runs
 * the activity's Proceed from a command. Every PropertyChanged from the activity and every change
 * in validation errors re-evaluates whether Proceed is allowed. Connection failures during Proceed
 * become a ConnectionRequiredEvent.
 */
using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Connector;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Inspection
{
    /// <summary>
    /// Implementation of Module and Serial Number views for modular balances 
    /// and Serial Number view for non modular balances
    /// </summary>
    public class SerialNumberBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        #region Fields

        private static readonly ILogger Logger = new Logger();

        private readonly SerialNumberBaseActivity _activity;

        private readonly IEventNotifier _eventNotifier;

        #endregion

        #region Properties

        public string Name => _activity.Name;

        public SerialNumberBaseActivity Activity => _activity;

        /// <summary>
        /// Recomputed on each activity property change. Editing and Finished share the entry text,
        /// and both awaiting states share one text. Error picks the instrument-busy or
        /// download-failed alert by the activity's ErrorState, and any other state throws.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case SerialNumberState.Editing:
                    case SerialNumberState.Finished:
                        return new Instruction(Text.SerialNumberInstruction);
                    case SerialNumberState.SwitchingMode:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);
                    case SerialNumberState.AwaitingModeSwitch:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case SerialNumberState.AwaitingApprovedModeSwitch:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case SerialNumberState.Loading:
                        return new Instruction(Text.DownloadingDataInstruction);
                    case SerialNumberState.Error:
                        if (_activity.ErrorState == ErrorState.NoConnection)
                        {
                            return new Instruction(Text.InstrumentBusyInstruction, InstructionCharacter.Alert); 
                        }
                        return new Instruction(Text.DataDownloadFailedIntruction, InstructionCharacter.Alert);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public bool IsModularBalance => _activity.IsModularBalance;

        public bool IsCompactBalance => _activity.IsCompactBalance;
        
        public string CurrentMainSerialNumber => _activity.CurrentMainSerialNumber;

        public string CurrentTerminalSerialNumber => _activity.CurrentTerminalSerialNumber;

        /// <summary>
        /// Backed by the base class's property store under the name registered against the activity
        /// in the constructor, so the string key must match that registration.
        /// </summary>
        public string MainSerialNumber
        {
            get
            {
                return GetProperty<string>("MainSerialNumber");
            }
            set
            {
                SetProperty("MainSerialNumber", value);
            }
        }

        public string TerminalSerialNumber
        {
            get
            {
                return GetProperty<string>("TerminalSerialNumber");
            }
            set
            {
                SetProperty("TerminalSerialNumber", value);
            }
        }

        #endregion

        #region Construction

        public SerialNumberBaseActivityViewModel(
            SerialNumberBaseActivity activity,
            IEventNotifier eventNotifier)
        {
            _activity = activity;
            _eventNotifier = eventNotifier;

            // CanProceed depends on the activity state and on HasErrors, so both handlers below
            // call RaiseCanExecuteChanged.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);

            RegisterProperty<string>(_activity, nameof(_activity.MainSerialNumber));
            RegisterProperty<string>(_activity, nameof(_activity.TerminalSerialNumber));

            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += SerialNumberBaseActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Does not filter by property name: every activity change refreshes the Proceed command,
        /// Instruction and CanEdit.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));     
            RaisePropertyChanged(nameof(CanEdit));
        }

        private void SerialNumberBaseActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Because this is async void, all failures must be handled here. A ConnectorException
        /// comes from Finish after it set State to Error. A ConnectionRequiredEvent is published,
        /// and if the core is already disconnected, State goes back to Editing so the next Proceed
        /// writes again instead of failing the step. Other exceptions are only logged.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                if (_activity.Core.CoreState == CoreState.Disconnected)
                {
                    _activity.State = SerialNumberState.Editing;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private bool CanProceed() {
            return (_activity.State == SerialNumberState.Editing || _activity.State == SerialNumberState.Error) // Proceed should not be available in AwaitingModeSwitch state
                && !HasErrors;
            
        }

        /// <summary>
        /// Uses the same states as CanProceed but ignores validation errors, so fields stay
        /// editable while invalid.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return _activity.State == SerialNumberState.Editing || _activity.State == SerialNumberState.Error;
            }
        }

        #endregion
    }
}
