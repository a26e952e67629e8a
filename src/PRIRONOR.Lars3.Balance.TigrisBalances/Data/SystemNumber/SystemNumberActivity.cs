/*
 * Lets a user read, edit and write back two system numbers of the balance, one for the separate
 * electronic (part id "1") and one for the bridge (part id "2"). Initialization only checks that
 * the terminal answers. Activation switches approved models into service mode, reads both current
 * numbers, enters EditState and copies them into the editable properties. Proceed writes both
 * edited values, stores a record and completes as Passed, or moves to ErrorState, from which the
 * next Proceed returns to editing. The state value drives the flow, because both setter validation
 * and Proceed depend on it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Data.SystemNumber
{   
    public class SystemNumberActivity : BaseActivity
    {
        private readonly IModularBalance _modularBalance;
        private readonly ISicsClient _sicsClient;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Starts as InitializeState; every later change goes through ActSystemNumberActivityState,
        /// so listeners are notified.
        /// </summary>
        private SystemNumberActivityState _actSystemNumberActivityState = SystemNumberActivityState.InitializeState;
        /// <summary>
        /// Part ids sent as the first argument of a write and compared with field 1 of each read
        /// response.
        /// </summary>
        private const String _separateElectronicId = "1";
        private const String _bridgeId = "2";
        /// <summary>
        /// Edited values; each setter stores the value, notifies listeners and only then validates
        /// it.
        /// </summary>
        private string _newBridgeSystemNumber = "";
        private string _newSeparateElectronicSystemNumber = "";
        private IBalanceModeManager _balanceModeManager;
        private ICore _core;
        private IEventNotifier _eventNotifier;

        public SystemNumberActivityState ActSystemNumberActivityState
        {
            get { return _actSystemNumberActivityState; }
            set
            {
                _actSystemNumberActivityState = value;
                RaisePropertyChanged("ActSystemNumberActivityState");
            }
        }


        public String CurrentBridgeSystemNumber { get; private set; }
        public String NewBridgeSystemNumber
        {
            get { return _newBridgeSystemNumber; }
            set
            {
                _newBridgeSystemNumber = value;
                RaisePropertyChanged("NewBridgeSystemNumber");
                // Validation runs after the value is stored and announced, so an ArgumentException
                // thrown here reaches the caller with the rejected text already kept in the field.
                CheckSystemNumber(value);
            }
        }

        public String CurrentSeparateElectronicSystemNumber { get; private set; }
        public String NewSeparateElectronicSystemNumber
        {
            get { return _newSeparateElectronicSystemNumber; }
            set
            {
                _newSeparateElectronicSystemNumber = value;
                RaisePropertyChanged("NewSeparateElectronicSystemNumber");
                CheckSystemNumber(value);
            }
        }



        public SystemNumberActivity(IModularBalance modularBalance, IRecordService recordService, ISicsClient sicsClient, IBalanceModeManager balanceModeManager, ICore core, IEventNotifier eventNotifier)
        {
            _sicsClient = sicsClient;
            _modularBalance = modularBalance;
            _recordService = recordService;
            _balanceModeManager = balanceModeManager;
            _core = core;
            _eventNotifier = eventNotifier;
        }

        /// <summary>
        /// Reads the terminal number only to confirm that the balance answers; the result is
        /// discarded, and a connector failure becomes ConnectionRequiredException.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            ActSystemNumberActivityState = SystemNumberActivityState.IdleState;

            try
            {
                await _modularBalance.GetTerminalTdnrAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Only approved models are switched into service mode; other models go straight to
                // reading the numbers.
                if (await _modularBalance.IsApprovedModel(cancellationToken))
                {
                    try
                    {
                        // The callback maps the mode manager's progress to activity states: Done
                        // gives StartServiceModeState, and any other state gives
                        // WaitForServiceModeState.
                        await _balanceModeManager.EnsureModeAsync(_core, BalanceMode.Service, state => ActSystemNumberActivityState = (state == BalanceModeManagerState.Done ? SystemNumberActivityState.StartServiceModeState : SystemNumberActivityState.WaitForServiceModeState), cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation while switching modes leaves the activity in
                        // NotPossibleToContinue without reading the numbers.
                        ActSystemNumberActivityState = SystemNumberActivityState.NotPossibleToContinue;
                        return;
                    }
                    catch (ConnectorException)
                    {
                        // A connector failure while switching only publishes the event and does
                        // not return, so the read below is still attempted.
                        _eventNotifier.Publish(new ConnectionRequiredEvent());
                    }
                    catch (Exception)
                    {
                        // Any other failure while switching also stops here in
                        // NotPossibleToContinue.
                        ActSystemNumberActivityState = SystemNumberActivityState.NotPossibleToContinue;
                        return;
                    }
                }

                await GetSystemNumbersAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                ActSystemNumberActivityState = SystemNumberActivityState.NotPossibleToContinue;
                return;
            }
            catch (Exception e)
            {
                // Any non-connector failure from the read, such as a ResponseParsingException, is
                // rethrown wrapped with the instrument-busy text.
                throw new Exception(Text.InstrumentBusyInstruction, e);
            }

            // EditState must be set before copying, because CheckSystemNumber validates only in
            // EditState; after the copy, New equals Current for both parts, so HasUnsavedData is
            // false.
            ActSystemNumberActivityState = SystemNumberActivityState.EditState;
            NewBridgeSystemNumber = CurrentBridgeSystemNumber;
            NewSeparateElectronicSystemNumber = CurrentSeparateElectronicSystemNumber;
        }

        

        /// <summary>
        /// Advances the user's next step; only EditState and ErrorState are handled, and every
        /// other state throws ArgumentOutOfRangeException.
        /// </summary>
        public async Task Proceed()
        {
            switch (ActSystemNumberActivityState)
            {
                case SystemNumberActivityState.EditState:
                    try
                    {
                        // Uses the activity's own cancellation source rather than a token passed
                        // by the caller.
                        await SetSystemNumbersAsync(CancellationTokenSource.Token);
                        ActSystemNumberActivityState = SystemNumberActivityState.FinishedState;

                        // The record is written only after both values were sent to the balance
                        // without error.
                        CreateRecord();

                        Result = ExecutorResult.Passed;
                        RaiseCompleted();
                    }
                    catch (ConnectorException)
                    {
                        throw new ConnectionRequiredException();
                    }
                    catch (Exception)
                    {
                        // Any other failure, including one from CreateRecord or RaiseCompleted,
                        // ends in ErrorState; the next Proceed call returns to EditState for
                        // another attempt.
                        ActSystemNumberActivityState = SystemNumberActivityState.ErrorState;
                    }

                    break;
                case SystemNumberActivityState.ErrorState:
                    ActSystemNumberActivityState = SystemNumberActivityState.EditState;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Skipped outside EditState and for null. Up to 12 characters are allowed, made of
        /// letters, digits, underscore or hyphen in any case, and an empty string passes. For
        /// example, "Ab-12_x" passes, "AB 12" fails on the space, and any 13-character value fails
        /// on length before the pattern is checked.
        /// </summary>
        private void CheckSystemNumber(String systemNumber)
        {
            if (ActSystemNumberActivityState != SystemNumberActivityState.EditState || systemNumber == null)
                return;

            if (systemNumber.Length > 12)
                throw new ArgumentException(String.Format(Text.ArgumentExceptionMaxCharacters, 12));


            var regex = new Regex(@"^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase);
            if (!regex.IsMatch(systemNumber))
                throw new ArgumentException(Text.OnlyLettersAndNumbersPlus);
        }

        /// <summary>
        /// Writes the separate electronic number first; if that write throws, the bridge number is
        /// not sent.
        /// </summary>
        private async Task SetSystemNumbersAsync(CancellationToken cancellationToken)
        {
            await SetNewValuesAsync(_separateElectronicId, NewSeparateElectronicSystemNumber, cancellationToken);
            await SetNewValuesAsync(_bridgeId, NewBridgeSystemNumber, cancellationToken);
        }

        private async Task GetSystemNumbersAsync(CancellationToken cancellationToken)
        {
            await GetActValues(cancellationToken);
        }

        private async Task SetNewValuesAsync(string partId, string actValue, CancellationToken cancellationToken)
        {
            // A StatusCommand under the same command name as the read, with the part id and the
            // new value as arguments and a 3 second timeout.
            var command = (SicsCommand)new StatusCommand(_sicsClient, "XP0345");
            command.TimeoutMs = 3000;

            await command.AddArgument(partId).AddArgument(actValue).ExecuteAsync(cancellationToken);
        }

        private async Task GetActValues(CancellationToken cancellationToken)
        {
            // The callback requires exactly three fields per response; field 1 selects the part,
            // field 2 is the number, and unknown part ids are ignored. A part that never appears
            // keeps its previous Current value, which is null before the first read.
            var command = (SicsCommand)new ListReadCommand(_sicsClient, data =>
            {
                if (data.Count != 3)
                    throw new ResponseParsingException();

                switch (data[1])
                {
                    case _separateElectronicId:
                        CurrentSeparateElectronicSystemNumber = data[2];
                        break;
                    case _bridgeId:
                        CurrentBridgeSystemNumber = data[2];
                        break;
                }
            }, "XP0345");

            // The read is given 10 seconds, longer than the 3 seconds allowed for each write.
            command.TimeoutMs = 10000;
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Records the values just written under the activity's full type name, with a title and
        /// one parameter per part; StartRecord, AppendPart and FinishRecord are called in that
        /// order.
        /// </summary>
        private void CreateRecord()
        {
            var functionResult = new FormattedResult();
            functionResult.AppendTitle(new Title
            {
                Key = "Balance:SystemNumberTitle"
            });

            functionResult.AppendParameter(new Parameter
            {
                Key = "Balance:SeparateElectronic",
                Value = NewSeparateElectronicSystemNumber
            });

            functionResult.AppendParameter(new Parameter
            {
                Key = "Balance:Bridge",
                Value = NewBridgeSystemNumber
            });

            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(functionResult);
            _recordService.FinishRecord();
        }

        public override String Name
        {
            get { return Text.SystemNumberTitle; }
        }

        public override bool HasUnsavedData
        {
            // Compares edited against read values with ordinal string equality; a difference in
            // either part counts as unsaved.
            get { return NewBridgeSystemNumber != CurrentBridgeSystemNumber || NewSeparateElectronicSystemNumber != CurrentSeparateElectronicSystemNumber; }
        }
    }
}
