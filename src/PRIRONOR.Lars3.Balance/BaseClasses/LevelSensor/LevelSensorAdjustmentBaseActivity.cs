/*
 * Runs a level-sensor (inclinometer) adjustment on a balance as a state machine held in State,
 * with a one-item pass/fail/not-available checklist and a remark that go into a record on finish.
 * Activation switches the balance on and into service mode. After that, each Proceed call performs
 * one step: pre-adjust, read the inclined instrument, then read the leveled instrument, each step
 * polling the inclinometer status until it reaches an expected value. StartPostAdjustmentAsync
 * restarts the inclinometer and then loops reading whether the instrument is level. The volatile
 * _asyncRequest flag is shared by that loop, Proceed and Reset, so Finish never lands during a
 * position read and a reset stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.LevelSensor
{
	/// <summary>
	/// The runtime type's full name, not this base name, keys the record started in CreateRecord.
	/// </summary>
	public abstract class LevelSensorAdjustmentBaseActivity : BaseActivity
    {
        #region Private Members

        private static readonly ILogger Logger = new Logger();

        /// <summary>
        /// Starting empty rather than null lets the setter's length check and the record's remark
        /// work before any input.
        /// </summary>
        private string _remark = "";

        /// <summary>
        /// The enum's default value is what InternalReset treats as not yet initialized, and that
        /// decides whether the checklist is built or only unchecked.
        /// </summary>
        private LevelSensorAdjustmentState _state;
        /// <summary>
        /// Written by Reset, PreAdjustAsync and the reading loop, and read by Proceed across
        /// awaits. It is ReadPosition while a status read is pending, and it stays Reset until a
        /// Restart command succeeds.
        /// </summary>
        private volatile AsyncRequest _asyncRequest;

        private readonly ICore _core;
        private readonly IBalanceModeManager _modeManager;
        private readonly IRecordService _recordService;
        private readonly IEventNotifier EventNotifier;
        private readonly IBalance _balance;

        /// <summary>
        /// Null until the first InternalReset. After that the same item and option objects are
        /// kept, so handlers attached on activation stay attached.
        /// </summary>
        ChecklistItem[] _items;

        #endregion Private Members

        #region Presentation Properties

        public string Remark
        {
            get { return _remark; }
            set
            {
                // Exactly 300 characters is accepted and 301 throws; a null value fails on Length
                // before reaching this message.
                if (value.Length > 300)
                {
                    throw new ArgumentException(string.Format(
                        Text.ArgumentExceptionMaxCharacters, 300));
                }

                // Notifies only on a real change, so assigning the same text again raises nothing.
                if (value != _remark)
                {
                    _remark = value;
                    RaisePropertyChanged(nameof(Remark));
                }
            }
        }

        public LevelSensorAdjustmentState State
        {
            get { return _state; }
            set
            {
                // PropertyChanged is raised only when the state actually moves.
                if (value == _state) return;

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Exposes the private array itself, so callers see the very option objects that
        /// HasUnsavedData and the record read.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Each read builds a new option set that is unrelated to the checklist's own options.
        /// </summary>
        public IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// True as soon as any option of any item is checked; Finish uses it to decide whether a
        /// record is written.
        /// </summary>
        public override bool HasUnsavedData => Checklist.Any(item => item.Options.Any(option => option.IsChecked));

        public override string Name => Text.LevelSensorAdjustmentTitle;

        #endregion Presentation Properties

        #region Constructors

        /// <summary>
        /// Every dependency is required; a null one throws ArgumentNullException naming that
        /// parameter before any field is set.
        /// </summary>
        public LevelSensorAdjustmentBaseActivity(ICore core, IBalance balance, IBalanceModeManager modeManager,
            IRecordService recordService, IEventNotifier eventNotifier)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));
            if (balance == null)
                throw new ArgumentNullException(nameof(balance));
            if (modeManager == null)
                throw new ArgumentNullException(nameof(modeManager));
            if (recordService == null)
                throw new ArgumentNullException(nameof(recordService));
            if (eventNotifier == null)
                throw new ArgumentNullException(nameof(eventNotifier));

            _balance = balance;
            _core = core;
            _modeManager = modeManager;
            _recordService = recordService;
            this.EventNotifier = eventNotifier;
        }

        #endregion Constructors

        #region Private Methods
        
        /// <summary>
        /// Builds new option objects on every call, so each item and each ChecklistOptions read
        /// gets its own instances, and checking one set never checks another.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
                   {
                       new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                       new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                       new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable}
                   };
        }

        /// <summary>
        /// InternalReset runs before base initialization, so on a fresh instance (State still
        /// default) the checklist exists before anything reads Checklist.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            InternalReset();
            return base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // A connector failure becomes ConnectionRequiredException and aborts activation; any
            // other failure is only logged and activation continues.
            try
            {
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            // Subscribes to every option so that checking one re-raises Checklist and
            // HasUnsavedData. OnDeactivate removes exactly these handlers, which relies on
            // InternalReset keeping the same option objects after the first build.
            foreach (var item in Checklist)
                foreach (var option in item.Options)
                    option.PropertyChanged += Item_PropertyChanged;

            await base.OnActivateAsync(cancellationToken);
        }

        protected override void OnDeactivate()
        {
            foreach (var item in Checklist)
                foreach (var option in item.Options)
                    option.PropertyChanged -= Item_PropertyChanged;

            base.OnDeactivate();
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Checklist));
            RaisePropertyChanged(nameof(HasUnsavedData));
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Uses the activity's own token rather than the parameter. A standby report maps
                // to waiting-in-service-mode, and every other report maps to switching.
                await _modeManager.EnsureModeAsync(BalanceMode.Service, state =>
                {
                    State = state == BalanceModeManagerState.StandbyMode
                        ? LevelSensorAdjustmentState.AwaitingBalanceInServiceMode
                        : LevelSensorAdjustmentState.SwitchingBalanceToServiceMode;
                }, CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                // After a connection loss the activity completes only if the core is fully
                // disconnected; otherwise it falls through and still reaches AwaitingStart.
                EventNotifier.Publish(new ConnectionRequiredEvent());
                if (_core.CoreState == CoreState.Disconnected)
                {
                    RaiseCompleted();
                    return;
                }
            }
            catch (OperationCanceledException cancellationException)
            {
                // Cancellation is logged and rethrown so the caller sees it, unlike other errors.
                Logger.Error(cancellationException);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure leaves InstrumentBusy without calling base, so the next
                // Proceed finishes the activity with no record.
                Logger.Error(e);
                State = LevelSensorAdjustmentState.InstrumentBusy;
                return;
            }

            State = LevelSensorAdjustmentState.AwaitingStart;
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// It is not necessary to do something when (the user presses cancel).
        /// But in case we accidentally go out of the level sensor adjustment procedure
        /// and the alignment state is not shown anymore to the user, the inclinometer 
        /// will be in the 'adjusting' state forever and the balance can not weigh anymore.
        ///
        /// In case the adjustment is ready and shown to the user (and the leveled state is displayed)
        /// we should not Cancel, just Finish() to let the user proceed.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            // Relies on the enum's numeric order: every state declared before
            // InstrumentInclinationAdjusted gets a Restart command, and later ones do not.
            if (State < LevelSensorAdjustmentState.InstrumentInclinationAdjusted)
            {
                await _balance.SetInclinometerCommand(InclinometerCommand.Restart,CancellationTokenSource.Token);
            }

            await base.OnCancelAsync();
        }

        /// <summary>
        /// Polls every 200 ms until the status equals expectedStatus. The counter counts only the
        /// delays, not read time: with a limit of 10000 the check fails on the read after 51 delays
        /// (counter 10200), so TimeoutException comes after at least about 10.2 s. A matching read
        /// still waits one more 200 ms before returning.
        /// </summary>
        private async Task GetInclinometerStatus(InclinometerStatus expectedStatus,
            CancellationToken cancellationToken, int timeOutInMilliseconds)
        {
            int timerCounter = 0;
            InclinometerStatus currentStatus;

            
            do
            {
                currentStatus = await _balance.GetInclinometerStatus(cancellationToken);

                if (timerCounter > timeOutInMilliseconds)
                {
                    throw new TimeoutException();
                }

                await Task.Delay(200, cancellationToken);
                timerCounter += 200;
            } while (currentStatus != expectedStatus);
        }

        /// <summary>
        /// Same polling and timing as GetInclinometerStatus, but compares by numeric order: it
        /// keeps waiting while the status is at or above the given value and returns once a read is
        /// below it.
        /// </summary>
        private async Task CheckInclinometerStatus(InclinometerStatus status, CancellationToken cancellationToken, int timeOutInMilliseconds)
        {
            int timerCounter = 0;
            InclinometerStatus currentStatus;

            do
            {
                currentStatus = await _balance.GetInclinometerStatus(cancellationToken);

                if (timerCounter > timeOutInMilliseconds)
                {
                    throw new TimeoutException();
                }

                await Task.Delay(200, cancellationToken);
                timerCounter += 200;
            } while (currentStatus >= status);
        }

        private async Task PreAdjustAsync(CancellationToken cancellationToken)
        {
            // Set before any command so that a ConnectorException caught in Proceed can roll back
            // to AwaitingStart.
            State = LevelSensorAdjustmentState.PreAdjusting;

            // A Reset whose Restart command failed leaves the flag set. The restart is retried
            // here before a new adjustment, and the flag is cleared only after that succeeds.
            if (_asyncRequest == AsyncRequest.Reset)
            {
                await _balance.SetInclinometerCommand(InclinometerCommand.Restart, CancellationTokenSource.Token);
                _asyncRequest = AsyncRequest.None;
            }

            // Each command is followed by a fixed wait equal to its third argument (5 s, then 1
            // s), so this step takes at least 6 s before status polling starts.
            await _balance.SetInclinometerCommand(InclinometerCommand.NewAdjustment1, cancellationToken, 5000);
            await Task.Delay(5000, cancellationToken);
            await _balance.SetInclinometerCommand(InclinometerCommand.NewAdjustment2, cancellationToken, 1000);
            await Task.Delay(1000, cancellationToken);
            
            // A timeout here propagates to Proceed, which turns it into InstrumentBusy.
            await GetInclinometerStatus(InclinometerStatus.AwaitingOffCenteredLevelIndicator, cancellationToken, 10000);

            State = LevelSensorAdjustmentState.AwaitingInclineInstrument;
        }

        private async Task GetInclinedInstrumentReadingAsync(CancellationToken cancellationToken)
        {
            // Set before the command so that a ConnectorException caught in Proceed returns to
            // AwaitingInclineInstrument for a retry.
            State = LevelSensorAdjustmentState.ReadingInclinedInstrument;

            await _balance.SetInclinometerCommand(InclinometerCommand.Advance, cancellationToken);

            await GetInclinometerStatus(InclinometerStatus.AwaitingCenteredLevelIndicator, cancellationToken,
                10000);

            State = LevelSensorAdjustmentState.AwaitingLevelInstrument;
        }

        private async Task GetLeveledInstrumentReadingAsync(CancellationToken cancellationToken)
        {
            // Set before the command so that a connector failure rolls back to
            // AwaitingLevelInstrument.
            State = LevelSensorAdjustmentState.ReadingLeveledInstrument;

            await _balance.SetInclinometerCommand(InclinometerCommand.Advance, cancellationToken);

            await GetInclinometerStatus(InclinometerStatus.AlignmentDone, cancellationToken, 10000);

            // From InstrumentInclinationAdjusted on, OnCancelAsync no longer sends Restart and
            // Proceed does nothing; StartPostAdjustmentAsync moves the state on from here.
            State = LevelSensorAdjustmentState.InstrumentInclinationAdjusted;
        }

        /// <summary>
        /// Restarts the inclinometer, waits until its status is ordered before Error, then runs the
        /// position loop as CurrentTask until it ends. A timeout sets InstrumentBusy. An
        /// InvalidOperationException, which Finish throws when the loop's cancellation path calls
        /// it from a state it does not accept, is only logged.
        /// </summary>
        public async Task StartPostAdjustmentAsync()
        {
            try
            {
                await _balance.SetInclinometerCommand(
                    InclinometerCommand.Restart, CancellationTokenSource.Token);

                await CheckInclinometerStatus(InclinometerStatus.Error, CancellationTokenSource.Token,
                    10000);

                CurrentTask = StartContinuousPositionReadingAsync(CancellationTokenSource.Token);
                await CurrentTask;
            }
            catch (TimeoutException exception)
            {
                Logger.Error(exception);
                State = LevelSensorAdjustmentState.InstrumentBusy;
            }
            catch (InvalidOperationException exception)
            {
                Logger.Error(exception);
            }
        }

        private async Task StartContinuousPositionReadingAsync(CancellationToken cancellationToken)
        {
            // Clears any leftover request, including a pending Reset, before the loop first tests
            // it.
            _asyncRequest = AsyncRequest.None;

            try
            {
                // Stops when Finish sets Finished, when Reset sets its request, or when Reset sets
                // AwaitingStart.
                while ((State != LevelSensorAdjustmentState.Finished) && (_asyncRequest != AsyncRequest.Reset)
                       && (State != LevelSensorAdjustmentState.AwaitingStart))
                {
                    try
                    {
                        // ReadPosition marks a read in flight. Proceed will not Finish while it is
                        // set, so a finished state is not overwritten when the read returns.
                        _asyncRequest = AsyncRequest.ReadPosition;

                        InclinometerStatus inclinometerStatus =
                            await _balance.GetInclinometerStatus(cancellationToken);
                        // A Reset during the read changes the request; stop without touching State.
                        if (_asyncRequest != AsyncRequest.ReadPosition)
                            break;
                        // LevelOk is tested as a flag, so the instrument counts as leveled when
                        // those bits are set, whatever other bits the status carries.
                        State = ((inclinometerStatus & InclinometerStatus.LevelOk) == InclinometerStatus.LevelOk)
                            ? LevelSensorAdjustmentState.InstrumentLeveled
                            : LevelSensorAdjustmentState.InstrumentInclined;

                        _asyncRequest = AsyncRequest.None;

                        // The delay takes the token, so cancellation between reads ends the loop
                        // through the outer catch.
                        await Task.Delay(200, cancellationToken);
                    }
                    catch (ConnectorException)
                    {
                        // A connector error does not end the loop: the event is published, and if
                        // the core is fully disconnected the next read waits 3 s.
                        EventNotifier.Publish(new ConnectionRequiredEvent());
                        if (_core.CoreState == CoreState.Disconnected)
                        {
                            await Task.Delay(3000, cancellationToken);
                        }
                    }
                }
            }
            catch (OperationCanceledException exception)
            {
                // Cancellation finishes the activity. Finish throws InvalidOperationException
                // unless the state is busy, leveled or inclined, and StartPostAdjustmentAsync
                // catches and logs that.
                Logger.Error(exception);
                Finish();
            }
        }

        /// <summary>
        /// It is no problem to call this method frequently - all action
        /// is made in the inclinometer device, the PC only transfers signals.
        /// </summary>
        public Task TurnOnLevelLight()
        {
            CurrentTask = _balance.SetInclinometerCommand(InclinometerCommand.LightOn, CancellationTokenSource.Token);
            return CurrentTask;
        }

        /// <summary>
        /// Same as TurnOnLevelLight but sends LightOff; the returned task is also kept as
        /// CurrentTask.
        /// </summary>
        public Task TurnOffLevelLight()
        {
            CurrentTask = _balance.SetInclinometerCommand(InclinometerCommand.LightOff, CancellationTokenSource.Token);
            return CurrentTask;
        }
        #endregion Private Methods

        #region Public Methods

        public async Task Proceed()
        {
            try
            {
                // Each call performs at most one step for the current state. Reading states, the
                // adjusted state and Finished ignore the call, so a second call while a step runs
                // does nothing.
                switch (State)
                {
                    case LevelSensorAdjustmentState.AwaitingStart:
                        await PreAdjustAsync(CancellationTokenSource.Token);
                        break;

                    case LevelSensorAdjustmentState.AwaitingInclineInstrument:
                        await GetInclinedInstrumentReadingAsync(CancellationTokenSource.Token);
                        break;

                    case LevelSensorAdjustmentState.AwaitingLevelInstrument:
                        await GetLeveledInstrumentReadingAsync(CancellationTokenSource.Token);
                        break;

                    case LevelSensorAdjustmentState.InstrumentLeveled:
                    case LevelSensorAdjustmentState.InstrumentInclined:
                        // A call during a position read is ignored and must be repeated once the
                        // read completes.
                        if (_asyncRequest != AsyncRequest.ReadPosition)
                            Finish();
                        break;

                    case LevelSensorAdjustmentState.InstrumentBusy:
                        // Busy finishes without a record, because Finish skips CreateRecord in
                        // that state.
                        Finish();
                        break;

                    case LevelSensorAdjustmentState.PreAdjusting:
                    case LevelSensorAdjustmentState.ReadingInclinedInstrument:
                    case LevelSensorAdjustmentState.ReadingLeveledInstrument:
                    case LevelSensorAdjustmentState.InstrumentInclinationAdjusted:
                    case LevelSensorAdjustmentState.Finished:
                        // no need to do anything
                        break;
                }
            }
            catch (ConnectorException)
            {
                // A connection loss rolls an in-progress step back to the state that started it,
                // so the next Proceed repeats that step; other states stay as they are.
                EventNotifier.Publish(new ConnectionRequiredEvent());
                switch (State)
                {
                    case LevelSensorAdjustmentState.PreAdjusting:
                        State = LevelSensorAdjustmentState.AwaitingStart;
                        break;
                    case LevelSensorAdjustmentState.ReadingInclinedInstrument:
                        State = LevelSensorAdjustmentState.AwaitingInclineInstrument;
                        break;
                    case LevelSensorAdjustmentState.ReadingLeveledInstrument:
                        State = LevelSensorAdjustmentState.AwaitingLevelInstrument;
                        break;
                    case LevelSensorAdjustmentState.AwaitingInclineInstrument:
                    case LevelSensorAdjustmentState.AwaitingLevelInstrument:
                    default:
                        // no need to do anything
                        break;
                }
            }
            catch (TimeoutException exception)
            {
                // A polling timeout makes the activity busy, and the next Proceed then finishes
                // it.
                Logger.Error(exception);
                State = LevelSensorAdjustmentState.InstrumentBusy;
            }
            catch (Exception exception)
            {
                // Other errors are logged and State is left where it was.
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// async void: its errors cannot be awaited. Exceptions other than ConnectorException are
        /// logged here.
        /// </summary>
        public async void Reset()
        {
            // Set before the Restart so the reading loop stops at its next check and a read in
            // flight does not write State. It stays Reset if Restart fails, so PreAdjustAsync
            // retries the restart.
            _asyncRequest = AsyncRequest.Reset;

            try
            {
                await _balance.SetInclinometerCommand(InclinometerCommand.Restart, CancellationTokenSource.Token);
                _asyncRequest = AsyncRequest.None;
            }
            catch (ConnectorException)
            {
                EventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            // Runs even if Restart failed. State changes before InternalReset, so the checklist is
            // unchecked in place unless AwaitingStart is the enum's default value.
            State = LevelSensorAdjustmentState.AwaitingStart;
            InternalReset();
        }

        private void InternalReset()
        {
            // A default State counts as first initialization, and the single checklist item is
            // built with fresh options. Otherwise the existing options are unchecked in place so
            // their PropertyChanged handlers survive.
            if (State == default(LevelSensorAdjustmentState))
            {
                _items = new[]
                         {
                             new ChecklistItem("A)", "LevelSensorAdjustmentResult", "Balance:LevelSensorAdjustmentResult",
                                 CreateOptions(), true, null)
                         };
            }
            else
            {
                foreach (var item in Checklist)
                    foreach (var option in item.Options)
                        option.IsChecked = false;
            }

            // Clearing Remark goes through its setter and raises its change. Checklist is raised
            // explicitly because the array or its options may have changed.
            Remark = "";
            RaisePropertyChanged(nameof(Checklist));
        }

        #endregion

        #region Finish

        private void Finish()
        {
            // Only the busy, leveled and inclined states may finish; any other state throws
            // InvalidOperationException before anything changes.
            if (State != LevelSensorAdjustmentState.InstrumentBusy &&
                State != LevelSensorAdjustmentState.InstrumentLeveled &&
                State != LevelSensorAdjustmentState.InstrumentInclined)
            {
                throw new InvalidOperationException();
            }

            // A record is written only when not busy and only if some option is checked.
            if (State != LevelSensorAdjustmentState.InstrumentBusy && HasUnsavedData)
                CreateRecord();

            // Finished also ends the position-reading loop at its next check.
            State = LevelSensorAdjustmentState.Finished;

            RaiseCompleted();
        }

        private void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new PRIRONOR.Lars3.Record.Title { Key = "Base:Results" });

            AppendChecklistTable(formattedResult);
            AppendRemarks(formattedResult);

            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(null);
        }

        private void AppendChecklistTable(FormattedResult formattedResult)
        {
            // Only items with options produce a row. First throws InvalidOperationException if
            // none of an item's options is checked; for the single item InternalReset creates,
            // HasUnsavedData being true in Finish means one is.
            foreach (IChecklistItem item in Checklist)
            {
                if (item.Options.Any())
                {
                    formattedResult.AppendParameter(new ChecklistParameter
                                                    {
                                                        Key = item.TextKey,
                                                        Value = item.Options.First(option => option.IsChecked).NameKey
                                                    });
                }
            }
        }

        private void AppendRemarks(FormattedResult formattedResult)
        {
            // Remarks are always appended, as an empty value when nothing was entered.
            formattedResult.AppendParameter(new ChecklistParameter
                                            {
                                                Key = "Base:RemarksTitle",
                                                Value = Remark
                                            });
        }

        #endregion Finish
    }
}
