/*
 * Reads the Q3 and, when an autosampler is present, QS30 serial numbers from the balance with
 * XM1104 list reads. It lets them be edited under length and character checks and writes them
 * back. Activation reads the current values, copies them into the editable New… properties and
 * enters EditState. Proceed writes both numbers, calls the I14 reader, records the new values and
 * completes; any failure moves to ErrorState, and the next Proceed from there returns to editing.
 * HasSampleChanger, set during activation, decides whether the QS30 number is read, written and
 * recorded.
 */
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class QuantosSerialNumberActivity : Activity.BaseActivity
    {
        private readonly IModularBalance _modularBalance;
        private readonly ISicsClient _sicsClient;
        /// <summary>
        /// Device ids are sent as the first XM1104 argument: 6 selects the Q3 value and 8 the QS30
        /// value, in both reads and writes.
        /// </summary>
        private const int Q3Id = 6;
        private const int QS30Id = 8;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Set during activation from the balance; it gates every QS30 step, and the view model
        /// exposes it for binding.
        /// </summary>
        public bool HasSampleChanger;
        private readonly I14Reader _i14Reader;

        public enum QuantosSetSerialNumberState
        {
            ReadyState,
            ErrorState,
            FinishedState,
            ReadyToFinishState,
            InitializeState,
            EditState
        }

        /// <summary>
        /// Raises change notification on every set, even for the same value, so the view model
        /// refreshes its instruction and command state.
        /// </summary>
        public QuantosSetSerialNumberState ActQuantosSetSerialNumberState
        {
            get => this._actQuantosSetSerialNumberState;
            set
            {
                this._actQuantosSetSerialNumberState = value;
                this.RaisePropertyChanged("ActQuantosSetSerialNumberState");
            }
        }

        /// <summary>
        /// Stays in InitializeState until OnActivatedAsync moves it to EditState.
        /// </summary>
        private QuantosSetSerialNumberState _actQuantosSetSerialNumberState = QuantosSetSerialNumberState.InitializeState;

        public QuantosSerialNumberActivity(IModularBalance modularBalance, IRecordService recordService, ISicsClient sicsClient,
                I14Reader i14Reader)
        {
            _sicsClient = sicsClient;
            _i14Reader = i14Reader;
            _modularBalance = modularBalance;
            _recordService = recordService;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The autosampler query runs only after the Q3 read succeeds. Connector failures
            // become ConnectionRequiredException. ArgumentException is swallowed, so activation
            // continues with whatever was already read. Anything else is wrapped with the
            // busy-instrument text.
            try
            {
                await GetQ3SerialNumberAsync(cancellationToken);
                HasSampleChanger = await _modularBalance.HasAutoSampler(cancellationToken);
                if (HasSampleChanger)
                {
                    await GetQS30SerialNumberAsync(cancellationToken);
                }
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (ArgumentException)
            {
            }
            catch (Exception exception)
            {
                throw new Exception(Text.InstrumentBusyInstruction, exception);
            }
        }
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Copying goes through the validating setters, so an empty or over-12-character
            // current Q3 number throws ArgumentException here, before EditState is entered. A null
            // QS30 value passes because empty is allowed for it.
            NewQ3SerialNumber = CurrentQ3SerialNumber;
            NewQS30SerialNumber = CurrentQS30SerialNumber;
            ActQuantosSetSerialNumberState = QuantosSetSerialNumberState.EditState;
            await Task.FromResult(0);
        }

        /// <summary>
        /// EditState writes. ErrorState only returns to EditState so the user can retry. Every
        /// other state throws ArgumentOutOfRangeException. The activity's own
        /// CancellationTokenSource is used, not a passed token.
        /// </summary>
        public async Task Proceed()
        {
            switch (ActQuantosSetSerialNumberState)
            {
                case QuantosSetSerialNumberState.EditState:
                    try
                    {
                        await SetQ3SerialNumberAsync(CancellationTokenSource.Token);
                        if (HasSampleChanger)
                        {
                            // Normalises a cleared QS30 field to an empty string before it is sent
                            // as the write argument.
                            if (string.IsNullOrEmpty(NewQS30SerialNumber)) {
                                NewQS30SerialNumber = "";
                            }
                            await SetQs30SerialNumberAsync(CancellationTokenSource.Token);
                        }

                        // Called only after both writes succeed; a failure here still lands in
                        // ErrorState even though the numbers were already written.
                        await _i14Reader.ForceGetParameterAsync(_sicsClient, CancellationTokenSource.Token);
                        // FinishedState is set before the record is created and Completed is
                        // raised, so listeners already see the finished state.
                        ActQuantosSetSerialNumberState = QuantosSetSerialNumberState.FinishedState;
                        CreateRecord();
                        Result = ExecutorResult.Passed;
                        RaiseCompleted();
                    }
                    catch (Exception)
                    {
                        // Any exception from a write, the reader call or record creation ends
                        // here; the edited values are kept for a retry.
                        ActQuantosSetSerialNumberState = QuantosSetSerialNumberState.ErrorState;
                    }
                    break;
                case QuantosSetSerialNumberState.ErrorState:
                    ActQuantosSetSerialNumberState = QuantosSetSerialNumberState.EditState;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string CurrentQ3SerialNumber { get; private set; }
        private string _newQ3SerialNumber;
        public string NewQ3SerialNumber
        {
            get => this._newQ3SerialNumber;
            set
            {
                this._newQ3SerialNumber = value;
                this.RaisePropertyChanged("NewQ3SerialNumber");
                // The value is stored and announced before validation, so an invalid entry is kept
                // and the ArgumentException reaches whoever set the property.
                CheckSerialNumber(value, false);
            }
        }
        public string CurrentQS30SerialNumber { get; private set; }
        private string _newQS30SerialNumber;
        public string NewQS30SerialNumber
        {
            get => this._newQS30SerialNumber;
            set
            {
                this._newQS30SerialNumber = value;
                this.RaisePropertyChanged("NewQS30SerialNumber");
                // Same order as the Q3 setter, but null or empty is accepted here.
                CheckSerialNumber(value, true);
            }
        }

        /// <summary>
        /// Rules run in order. Null or empty passes only when emptyIsOkay is set, otherwise it
        /// fails the 1-character minimum. More than 12 characters fails. Then only letters, digits,
        /// underscore and hyphen are allowed, case-insensitively. Example: "ab-12_X" passes, "AB
        /// 12" fails on the space, and the 13-character "ABCDEFGHIJKLM" fails on length.
        /// </summary>
        private static void CheckSerialNumber(string? serialNumber, bool emptyIsOkay = false)
        {
            if (string.IsNullOrEmpty(serialNumber) && emptyIsOkay)
            {
                return;
            } 
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMinCharacters, 1));
            }
            else if(serialNumber.Length > 12) {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 12));
            }
            else if(!(new System.Text.RegularExpressions.Regex("^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase).IsMatch(serialNumber))) {
                throw new ArgumentException(Text.OnlyLettersAndNumbersPlus);
            }
        }

        private async Task SetQ3SerialNumberAsync(CancellationToken cancellationToken)
        {
            await SetNewValue(Q3Id, NewQ3SerialNumber, cancellationToken);
        }

        private async Task SetQs30SerialNumberAsync(CancellationToken cancellationToken)
        {
            await SetNewValue(QS30Id, NewQS30SerialNumber, cancellationToken);
        }

        private async Task GetQ3SerialNumberAsync(CancellationToken cancellationToken)
        {
            CurrentQ3SerialNumber = await GetActValue(Q3Id, cancellationToken);
        }

        private async Task GetQS30SerialNumberAsync(CancellationToken cancellationToken)
        {
            CurrentQS30SerialNumber = await GetActValue(QS30Id, cancellationToken);
        }

        /// <summary>
        /// Writes one value with a 3000 ms timeout; the arguments are the device id, then the
        /// value.
        /// </summary>
        private async Task SetNewValue(int deviceId, string actValue, CancellationToken cancellationToken)
        {
            await new StatusCommand(_sicsClient, "XM1104")
                { TimeoutMs = 3000 }
                .AddArgument(deviceId)
                .AddArgument(actValue)
                .ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// The response must have exactly three fields, and the third is the value; any other count
        /// throws ResponseParsingException. The result starts as an empty string and is filled by
        /// the callback.
        /// </summary>
        private async Task<string> GetActValue(int deviceId, CancellationToken cancellationToken)
        {
            var actValue = "";
            await new ListReadCommand(_sicsClient, (data) =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                actValue = data[2];

            }, "XM1104")
                .AddArgument(deviceId)
                .ExecuteAsync(cancellationToken);
            return actValue;
        }

        /// <summary>
        /// Records the new, just-written values. The order is start, append, finish. The QS30
        /// parameter is added only when a sample changer is present.
        /// </summary>
        private void CreateRecord()
        {
            var record = new FormattedResult();
            record.AppendTitle(
                new Title()
                {
                    Key = "Balance:SerialNumberTitle",
                });
            record.AppendParameter(new Parameter()
            {
                Key = "DaVinci:Q3SerialNumber",
                Value = NewQ3SerialNumber
            });
            if (HasSampleChanger) {
                record.AppendParameter(new Parameter()
                {
                    Key = "DaVinci:QS3SerialNumber",
                    Value = NewQS30SerialNumber
                });
            }
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(record);
            _recordService.FinishRecord();
        }

        public override string Name => DaVinciText.LoadQuantosDevicesSerialNumber;
        /// <summary>
        /// Compares both pairs by string value; without a sample changer both QS30 values are null
        /// after activation and therefore equal.
        /// </summary>
        public override bool HasUnsavedData => NewQS30SerialNumber != CurrentQS30SerialNumber || NewQ3SerialNumber != CurrentQ3SerialNumber;
    }
}
