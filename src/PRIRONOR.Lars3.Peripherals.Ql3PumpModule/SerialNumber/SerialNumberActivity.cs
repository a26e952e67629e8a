/*
 * Lets the user read and change a device serial number, then records the change. On activation it
 * reads the current number from the instrument and prefills the new and stored numbers from the
 * core context's device. CheckSerialNumber validates every assignment to NewDeviceSerialNumber.
 * Finish writes the new number, restarts the instrument, writes a record and completes the
 * activity, moving State through Loading to Finished or Error. HasUnsavedData compares the edited
 * number with the stored one.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule.SerialNumber {
    public class SerialNumberActivity : Activity.BaseActivity {
        public override string Name {
            get { return Text.SerialNumber; }
        }

        public SerialNumberState State {
            get { return _state; }
            set {
                if (value != _state) {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        private readonly ICore _core;
        private readonly IPeripheralInstrumentData _peripheralInstrumentData;
        private readonly IRecordService _recordService;
        private SerialNumberState _state;
        private string _newDeviceSerialNumber = "";
        private string _storedNewDeviceSerialNumber;
        private string _currentDeviceSerialNumber;

        /// <summary>
        /// Fixed in the constructor: compact true, modular false.
        /// </summary>
        public bool IsModularBalance { get; }
        public bool IsCompactBalance { get; }

        public SerialNumberActivity(ICore core, IPeripheralInstrumentData peripheralInstrumentData, IRecordService recordService) {
            _core = core;
            _peripheralInstrumentData = peripheralInstrumentData;
            _recordService = recordService;
            IsModularBalance = false;
            IsCompactBalance = true;
        }

        /// <summary>
        /// Holds the number as it was loaded, the reference HasUnsavedData compares against; its
        /// setter raises even for the same value.
        /// </summary>
        public string StoredNewDeviceSerialNumber {
            get { return _storedNewDeviceSerialNumber; }
            set {
                _storedNewDeviceSerialNumber = value;
                RaisePropertyChanged(nameof(StoredNewDeviceSerialNumber));
            }
        }

        public string NewDeviceSerialNumber {
            get { return _newDeviceSerialNumber; }
            set {
                // Validation runs before the equality check, so an invalid value throws
                // ArgumentException, keeps the old value and raises no notification.
                CheckSerialNumber(value);
                if (value != _newDeviceSerialNumber) {
                    _newDeviceSerialNumber = value;
                    RaisePropertyChanged(nameof(NewDeviceSerialNumber));
                }
            }
        }

        public string CurrentDeviceSerialNumber {
            get { return _currentDeviceSerialNumber; }
            set {
                if (value != _currentDeviceSerialNumber) {
                    _currentDeviceSerialNumber = value;
                    RaisePropertyChanged(nameof(CurrentDeviceSerialNumber));
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 12 characters of letters, digits, underscore or hyphen in any case:
        /// "ab-12_3" passes, "" throws the empty-field message, a 13-character value throws the
        /// maximum-length message with 12, and "AB 12" fails the pattern.
        /// </summary>
        private static void CheckSerialNumber(string serialNumber) {
            if (serialNumber.Length > 12) {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 12));
            }
            if (serialNumber.Length < 1) {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionEmptyFieldNotAllowed));
            }
            Regex regCheck = new Regex("^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase);
            if (!regCheck.IsMatch(serialNumber)) {
                throw new ArgumentException(Text.OnlyLettersAndNumbersPlus);
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken) {
            try {
                // read serial nr from device
                CurrentDeviceSerialNumber = await _peripheralInstrumentData.GetSerialNumberAsync(cancellationToken);
                // If the context's number fails validation, the ArgumentException is caught below
                // and the stored number is not set.
                NewDeviceSerialNumber = _core.Context.DsmDevice.SerialNumber;
                StoredNewDeviceSerialNumber = _core.Context.DsmDevice.SerialNumber;
            }
            catch (ConnectorException) {
                // not connected -> user needs to fix that somehow
                throw new ConnectionRequiredException();
            }
            catch (ArgumentException) {
                // Do nothing - we will want to handle this for updating the serial number, but not here on get!
            }
            catch (Exception e) {
                // there may be some problem -> let the user retry later
                throw new Exception(Text.InstrumentBusyInstruction, e);
            }
        }

        /// <summary>
        /// Allowed only from Editing or Error, so a failed attempt can be retried; any other state
        /// throws InvalidOperationException before anything is sent.
        /// </summary>
        public async Task Finish() {
            if (State != SerialNumberState.Editing && State != SerialNumberState.Error)
                throw new InvalidOperationException();

            try {
                State = SerialNumberState.Loading;
                CurrentTask = _peripheralInstrumentData.SetSerialNumberAsync(NewDeviceSerialNumber,
                                                                           CancellationTokenSource.Token);
                await CurrentTask;

                // The restart runs only after the write has completed, and both go through
                // CurrentTask with the activity's cancellation token.
                CurrentTask = _peripheralInstrumentData.RestartAsync(CancellationTokenSource.Token);
                await CurrentTask;

                // write record

                FormattedResult result = new FormattedResult();
                result.AppendTitle(new Title {Key = "Balance:SerialNumber"});
                result.AppendParameter(new Parameter { Key = "Balance:SerialNumber", Value = NewDeviceSerialNumber });
                // The record is keyed by this class's full type name and holds one title plus the
                // new serial number as a parameter.
                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(result);
                _recordService.FinishRecord();

                Result = ExecutorResult.Passed;
                State = SerialNumberState.Finished;
                RaiseCompleted();
            }
            catch (Exception) {
                // Any failure in the write, restart or record step lands here, so callers see the
                // Error state rather than an exception; Result is not assigned in that case.
                State = SerialNumberState.Error;
            }
        }

        /// <summary>
        /// In Editing with stored "A1" and new "A2" this is true; in Editing or Finished with both
        /// equal it is false; in any other state it is true.
        /// </summary>
        public override bool HasUnsavedData => (State != SerialNumberState.Editing && State != SerialNumberState.Finished) || (StoredNewDeviceSerialNumber != NewDeviceSerialNumber);
    }
}
