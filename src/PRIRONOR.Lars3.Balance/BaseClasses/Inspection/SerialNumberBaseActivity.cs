/*
 * Drives a serial-number edit step for a balance. On activation it reads the serial numbers stored
 * on the instrument and prefills the editable values. On Proceed it switches the balance to
 * service mode, writes the values, restarts the balance and stores a record. Modular balances
 * (those implementing IModularBalance) also carry a terminal serial number, which compact balances
 * ignore. State moves through SwitchingMode and Loading while writing and ends at Finished or
 * Error, and the view model watches it to pick its instruction and enable its commands.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Inspection
{
    public abstract class SerialNumberBaseActivity : BaseActivity
    {
        public override string Name => Text.SerialNumberTitle;

        /// <summary>
        /// Start as empty strings so the getters do not return null before activation; the setters
        /// reject empty input, so they stay empty only until the first valid assignment.
        /// </summary>
        private string _mainSerialNumber = "";
        private string _terminalSerialNumber = "";

        protected readonly ICore _core;
        protected readonly IBalance _balance;
        private readonly IBalanceModeManager _modeManager;

        protected IBalanceModeManager BalanceModeManager => _modeManager;

        protected readonly IRecordService _recordService;

        private static readonly ILogger Logger = new Logger();

        public IBalance Balance => _balance;

        public ICore Core => _core;

        public ILogger BaseLogger => Logger;
        /// <summary>
        /// Set to NoConnection only when writing fails with a ConnectorException; the view model
        /// reads it to choose the alert text for the Error state.
        /// </summary>
        public ErrorState ErrorState;

        public SerialNumberBaseActivity(ICore core, IBalance balance, IBalanceModeManager modeManager,
            IRecordService recordService)
        {
            _core = core;
            _balance = balance;
            _modeManager = modeManager;
            _recordService = recordService;
            IsModularBalance = balance is IModularBalance;
            IsCompactBalance = !IsModularBalance;
        }

        private SerialNumberState _state;

        public SerialNumberState State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public bool IsModularBalance { get; }

        public bool IsCompactBalance { get; }

        public string CurrentMainSerialNumber { get; protected set; }

        public virtual string MainSerialNumber
        {
            get
            {
                return _mainSerialNumber;
            }
            set
            {
                // Validation runs first and throws ArgumentException for bad input, leaving the
                // stored value unchanged.
                CheckSerialNumber(value);
                if (value != _mainSerialNumber)
                {
                    _mainSerialNumber = value;
                    RaisePropertyChanged(nameof(MainSerialNumber));
                }
            }
        }

        public string CurrentTerminalSerialNumber { get; protected set; }

        public virtual string TerminalSerialNumber
        {
            get
            {
                return _terminalSerialNumber;
            }
            set
            {
                // On a compact balance any assignment is silently ignored, without validation, so
                // the value keeps its empty initial state.
                if (!IsModularBalance)
                    return;

                CheckSerialNumber(value);

                if (value != _terminalSerialNumber)
                {
                    _terminalSerialNumber = value;
                    RaisePropertyChanged(nameof(TerminalSerialNumber));
                }
            }
        }

        /// <summary>
        /// Checked in order: not null or empty, at most 12 characters, and only letters A–Z in
        /// either case, digits, '_' or '-'. For example "AB12-3_x" passes, "ABC 123" fails on the
        /// space, and a 13-character value fails on length before the pattern is tried.
        /// </summary>
        private static void CheckSerialNumber(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
                throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);

            if (serialNumber.Length > 12)
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 12));

            Regex r = new Regex("^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase);

            if (!r.IsMatch(serialNumber))
            {
                throw new ArgumentException(Text.OnlyLettersAndNumbersPlus);
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // CurrentMainSerialNumber holds what the balance reports, while the editable value
                // is seeded from the core context's device serial number, so the two can differ.
                CurrentMainSerialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
                MainSerialNumber = _core.Context.DsmDevice.SerialNumber;

                // If the main value fails validation, the ArgumentException caught below is
                // swallowed and this block is skipped. Activation then completes with
                // MainSerialNumber unchanged and the terminal number not read.
                if (IsModularBalance)
                {
                    CurrentTerminalSerialNumber = await ((IModularBalance)_balance).GetTerminalSerialNumberAsync(cancellationToken);
                    TerminalSerialNumber = CurrentTerminalSerialNumber;
                }
            }
            catch (ConnectorException)
            {
                // Connector failures surface as ConnectionRequiredException; any other failure
                // except validation is wrapped with the instrument-busy text.
                throw new ConnectionRequiredException();
            }
            catch (ArgumentException)
            {
            }
            catch (Exception ex)
            {
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }
        }

        /// <summary>
        /// Only Editing and Error react; other states do nothing. From Error the write is not
        /// retried and the step closes as Failed.
        /// </summary>
        public virtual async Task Proceed()
        {
            switch (State)
            {
                case SerialNumberState.Editing:
                    await Finish();
                    break;
                case SerialNumberState.Error:
                    Result = ExecutorResult.Failed;
                    State = SerialNumberState.Finished;
                    RaiseCompleted();
                    break;
            }
        }

        public virtual async Task Finish()
        {
            if (State != SerialNumberState.Editing && State != SerialNumberState.Error)
                throw new InvalidOperationException();

            try
            {
                // The mode switch comes first, and its callback may set State to SwitchingMode;
                // Loading is set afterwards regardless of what the callback last reported.
                await SwitchBalanceMode(CancellationTokenSource.Token);
                State = SerialNumberState.Loading;

                // On a modular balance the terminal value is written before the bridge (main)
                // value; each pending write is exposed through CurrentTask while it runs.
                if (IsModularBalance)
                {
                    CurrentTask = ((IModularBalance)_balance).SetTerminalSerialNumberAsync(
                        TerminalSerialNumber,
                        CancellationTokenSource.Token);
                    await CurrentTask;

                    CurrentTask = ((IModularBalance)_balance).SetBridgeSerialNumberAsync(MainSerialNumber,
                        CancellationTokenSource.Token);
                    await CurrentTask;
                }
                else
                {
                    CurrentTask = ((ICompactBalance)_balance).SetBalanceSerialNumberAsync(MainSerialNumber,
                        CancellationTokenSource.Token);
                    await CurrentTask;
                }

                // The restart follows all writes and precedes the record, so a record is created
                // only after the balance accepted the values and restarted.
                CurrentTask = _balance.RestartAsync(CancellationTokenSource.Token);
                await CurrentTask;

                CreateRecord();

                Result = ExecutorResult.Passed;
                State = SerialNumberState.Finished;
                RaiseCompleted();
            }
            catch (ConnectorException ex)
            {
                // Connection failures are logged, marked NoConnection, put into Error and rethrown
                // for the view model. Any other failure is logged and sets Error without
                // rethrowing, so a later Proceed closes the step as Failed.
                Logger.Error(ex.Message);
                ErrorState = ErrorState.NoConnection;
                State = SerialNumberState.Error;
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                State = SerialNumberState.Error;
            }
        }

        /// <summary>
        /// Maps the mode manager's progress: Changed becomes Loading, any other reported state
        /// becomes SwitchingMode.
        /// </summary>
        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            await BalanceModeManager.EnsureModeAsync(BalanceMode.Service,
                state =>
                {
                    State = state == BalanceModeManagerState.Changed
                                ? SerialNumberState.Loading
                                : SerialNumberState.SwitchingMode;
                },
                cancellationToken);
        }

        public override bool HasUnsavedData
        {
            get
            {
                // False only when State is Editing or Finished, the edited main value equals the
                // core context's device serial number, and the terminal value matches what the
                // balance reported (always true on compact balances). Every other state, including
                // Error and Loading, counts as unsaved.
                if (State == SerialNumberState.Editing || State == SerialNumberState.Finished)
                    if (_core.Context.DsmDevice.SerialNumber == MainSerialNumber)
                        return IsModularBalance && CurrentTerminalSerialNumber != TerminalSerialNumber;

                return true;
            }
        }


        /// <summary>
        /// Builds one formatted part keyed by resource names: bridge and terminal numbers for
        /// modular balances, one serial number for compact ones. It is stored as a record named
        /// after the runtime type, so each derived activity's records carry its own type name.
        /// </summary>
        protected virtual void CreateRecord()
        {
            var record = new FormattedResult();
            record.AppendTitle(new Title { Key = "Balance:SerialNumberTitle" });
            if (IsModularBalance)
            {
                record.AppendParameter(new Parameter
                {
                    Key = "Balance:BridgeSerialNumber",
                    Value = MainSerialNumber
                });
                record.AppendParameter(new Parameter
                {
                    Key = "Balance:TerminalSerialNumber",
                    Value = TerminalSerialNumber
                });
            }
            else
            {
                record.AppendParameter(new Parameter
                {
                    Key = "Balance:SerialNumber",
                    Value = MainSerialNumber
                });
            }
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(record);
            _recordService.FinishRecord(null);
        }
    }
}
