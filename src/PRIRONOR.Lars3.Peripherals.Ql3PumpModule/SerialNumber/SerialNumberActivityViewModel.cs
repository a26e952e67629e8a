/*
 * Binds the serial number activity to the view. NewDeviceSerialNumber is edited through a property
 * registered on the activity, Instruction and CanEdit follow the activity's State, and
 * ProceedCommand calls the activity's Finish. The command is enabled only in Editing or Error with
 * no validation errors. It is re-checked on any activity property change and on every
 * ErrorsChanged.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule.SerialNumber {
    public class SerialNumberActivityViewModel : ValidatableObservableObject, IViewModel {
        public string Name => _activity.Name;

        /// <summary>
        /// Static, so all instances share it; used only for errors from Proceed.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        private readonly SerialNumberActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public SerialNumberActivityViewModel(SerialNumberActivity activity, IEventNotifier eventNotifier) {
            _activity = activity;
            _eventNotifier = eventNotifier;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            // Links the activity's NewDeviceSerialNumber so the property below gets and sets it by
            // that name.
            RegisterProperty<string>(activity, nameof(NewDeviceSerialNumber));
            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += SerialNumberActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Editing and Finished share the same text; a state without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Instruction Instruction {
            get {
                switch (_activity.State) {
                    case SerialNumberState.Editing:
                    case SerialNumberState.Finished:
                        return new Instruction(Text.SerialNumberInstruction);

                    case SerialNumberState.SwitchingMode:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);

                    case SerialNumberState.AwaitingModeSwitch:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);

                    case SerialNumberState.Loading:
                        return new Instruction(Text.DownloadingDataInstruction);

                    case SerialNumberState.Error:
                        return new Instruction(Text.DataDownloadFailedIntruction, InstructionCharacter.Error);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public bool IsModularBalance => _activity.IsModularBalance;

        public bool IsCompactBalance => _activity.IsCompactBalance;

        public string CurrentDeviceSerialNumber => _activity.CurrentDeviceSerialNumber;

        public string NewDeviceSerialNumber {
            get { return GetProperty<string>(nameof(NewDeviceSerialNumber)); }
            set { SetProperty(nameof(NewDeviceSerialNumber), value); }
        }

        /// <summary>
        /// Any activity property change, whatever its name, refreshes the command and every derived
        /// property, since each of them reads the activity.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(CurrentDeviceSerialNumber));
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(CanEdit));
        }

        private void SerialNumberActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e) {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Exceptions are caught here so none escape this async void handler: a ConnectorException
        /// publishes ConnectionRequiredEvent and anything else is logged.
        /// </summary>
        private async void Proceed() {
            try {
                await _activity.Finish();
            }
            catch (ConnectorException) {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e) {
                Logger.Error(e);
            }
        }

        private bool CanProceed() {
            return (_activity.State == SerialNumberState.Editing || _activity.State == SerialNumberState.Error) && !HasErrors;
        }

        /// <summary>
        /// Same state rule as CanProceed but without the validation check, so the field stays
        /// editable while it holds an invalid value.
        /// </summary>
        public bool CanEdit => _activity.State == SerialNumberState.Editing || _activity.State == SerialNumberState.Error;
    }
}
