/*
 * Runs a three-step sensitivity test on a balance as a state machine. The steps weigh the empty
 * pan, the pan with the test weight, and the pan with the weight removed again. The base class
 * calls RunStateMachine in passes. Each pass reads the current weight and consumes at most one
 * pending AsyncRequest. Requests come from user actions or from the stabilization timer, which
 * calls TakeWeight when it finishes. OnInitializeAsync must run first, because it loads the
 * specification, resets the activity and subscribes the event relays. Weighings collect in a
 * shared McSensitivityTestResult. A Finish request writes a record and, when a report handler was
 * given, a customer report section.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;
using Title = PRIRONOR.Lars3.Record.Title;
using ReportHelper = PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC
{
    /// <summary>
    /// Holds one test run's result, settings, timer and device flags. Subclasses can replace
    /// _settings, but the state flow and the record layout are fixed here.
    /// </summary>
    public abstract class McSensitivityBaseTestActivity : SensitivityTestBaseActivity
    {
        /// <summary>
        /// Both overrides expose the fields directly, so the typed accessors below can cast them
        /// without a type check failing.
        /// </summary>
        public override SensitivityTestBaseResult SensitivityTestResult { get { return _testResult; } }
        public override SensitivityTestBaseSettings Settings { get { return _settings; } }

        public McSensitivityTestResult McSensitivityTestResult { get { return (McSensitivityTestResult)this.SensitivityTestResult; } }

        /// <summary>
        /// The cast succeeds because Settings returns _settings, which is declared as
        /// McSensitivityTestSettings.
        /// </summary>
        internal McSensitivityTestSettings McSensitivityTestSettings { get { return (McSensitivityTestSettings)Settings; } }

        /// <summary>
        /// Each of these flags turns true once the matching weighing is stored in the result. The
        /// undo branch of RunStateMachine uses them to pick the step to return to.
        /// </summary>
        public bool EmptyPanVisible { get { return _testResult.EmptyPanWeighing != null; } }
        public bool WithTestWgtVisible { get { return _testResult.TestWeightWeighing != null; } }
        public bool WoTestWgtVisible { get { return _testResult.WithoutTestWeightWeighing != null; } }
        public Weight WithoutTestWeightWeighing { get { return _testResult.WithoutTestWeightWeighing; } }
        /// <summary>
        /// Every timestamp and temperature getter casts the current measurement to
        /// McSensitivityTestMeasurement. It returns null while there is no measurement, because the
        /// null-conditional operator runs after the cast.
        /// </summary>
        public override DateTime? Timestamp
        {
            get
            {
                return ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.Timestamp;
            }
        }

        public DateTime? TimestampWithTestWgt
        {
            get
            {
                return ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.TimestampWithTestWgt;
            }
        }

        public DateTime? TimestampWoTestWgt
        {
            get
            {
                return ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.TimestampWoTestWgt;
            }
        }

        /// <summary>
        /// A temperature stays null when the model is approved or the balance gave no cell
        /// temperature, because RunStateMachine then passes null when storing the weighing.
        /// </summary>
        public decimal? TemperatureEmptyPan
        {
            get
            {
                return ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.TemperatureEmptyPan;
            }
        }

        public decimal? TemperatureWithTestWgt
        {
            get
            {
                return ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.TemperatureWithTestWgt;
            }
        }

        public decimal? TemperatureWoTestWgt
        {
            get
            {
                return ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.TemperatureWoTestWgt;
            }
        }

        /// <summary>
        /// Unlike the getters above, Difference and Deviation read the measurement without a null
        /// check. Read them only after SetNewMeasurement has run in the SettingsConfirmed step.
        /// </summary>
        public override Weight Difference
        {
            get
            {
                return _testResult.TestWeightMeasurement.Difference;
            }
        }
        public override Weight Deviation
        {
            get
            {
                return _testResult.TestWeightMeasurement.Deviation;
            }
        }

        /// <summary>
        /// Changes to this counter raise a State change notification, so bound views refresh the
        /// countdown on each tick.
        /// </summary>
        public int StabilizationTimeCounter => _stabilizationTimer.Counter;

        private readonly McSensitivityTestResult _testResult = new McSensitivityTestResult();
        /// <summary>
        /// Protected and non-readonly, so a subclass may assign its own settings instance. Settings
        /// and McSensitivityTestSettings then follow the new object.
        /// </summary>
        protected McSensitivityTestSettings _settings = new McSensitivityTestSettings();
        private readonly StabilizationTimer _stabilizationTimer = new StabilizationTimer();

        /// <summary>
        /// Sets the width of the load and unload bands as a fraction of the test weight. With a 100
        /// g test weight the allowance is 10 g, and unload is detected at 90 g or less.
        /// </summary>
        private const decimal Deflection = 0.1M;

        private readonly IBalanceInfo _balanceInfo;
        /// <summary>
        /// Decides whether the load cell temperature is read on each pass. It is read only when
        /// this flag is false.
        /// </summary>
        private bool _isApprovedModel;
        /// <summary>
        /// Created per zeroing call, so the outer token can cancel only the zeroing without being
        /// cancelled itself.
        /// </summary>
        private CancellationTokenSource _subTaskCancellationToken;
        /// <summary>
        /// Remembers the state left when the reading became invalid, so the test can resume exactly
        /// there once the weight is valid again.
        /// </summary>
        private SensitivityState _currentStateDuringOverload;

        private readonly ICustomerReportFileHandler _customerReportFileHandler;
        /// <summary>
        /// Fixed at construction. It gates both the full report entry after a finished test and the
        /// short section written on cancel.
        /// </summary>
        private readonly bool _needsCustomerReportEntry;

        /// <summary>
        /// balanceInfo is required. customerReportFileHandler is optional, and passing null turns
        /// off all customer report output.
        /// </summary>
        public McSensitivityBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICustomerReportFileHandler customerReportFileHandler = null) : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
            if (balanceInfo == null)
            {
                throw new ArgumentNullException(nameof(balanceInfo));
            }

            _balanceInfo = balanceInfo;

            _needsCustomerReportEntry = customerReportFileHandler != null;
            _customerReportFileHandler = customerReportFileHandler;
        }


        /// <summary>
        /// The core must be connected before the specification can be read, so the connection check
        /// runs first. Clearing the pending request and issues first stops a stale request from
        /// being acted on after the reset.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (Core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            AsyncRequest = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();

            try
            {
                _settings.Specification = await TestSpecificationProvider.GetMcSensitivityTestSpecification(cancellationToken);
            }
            catch (UnsupportedUnitException e)
            {
                // An unsupported unit in the specification stops initialization with a localized
                // message, keeping the original exception as the inner one.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            // The reset runs before the handlers are attached, so changes made during the reset
            // raise no relayed notifications.
            ResetInternal();

            _testResult.PropertyChanged += _testResult_PropertyChanged;
            _stabilizationTimer.PropertyChanged += _stabilizationTimer_PropertyChanged;
        }

        /// <summary>
        /// Passes weighing changes from the result on as changes of this activity's properties of
        /// the same names. Changes to any other result property are ignored.
        /// </summary>
        protected override void _testResult_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_testResult.EmptyPanWeighing):
                    RaisePropertyChanged(nameof(EmptyPanWeighing));
                    break;
                case nameof(_testResult.TestWeightWeighing):
                    RaisePropertyChanged(nameof(TestWeightWeighing));
                    break;
                case nameof(_testResult.WithoutTestWeightWeighing):
                    RaisePropertyChanged(nameof(WithoutTestWeightWeighing));
                    break;
            }
        }

        /// <summary>
        /// When the timer finishes it calls TakeWeight, exactly as a user press would. TakeWeight
        /// throws unless the state is one of the five takeover states. The stability states end the
        /// timer, which keeps it from firing there.
        /// </summary>
        private void _stabilizationTimer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_stabilizationTimer.Counter):
                    RaisePropertyChanged(nameof(State));
                    break;
                case nameof(_stabilizationTimer.IsFinished):
                    TakeWeight();
                    break;
            }
        }

        #region Public API

        /// <summary>
        /// Reports unsaved data in this order: nothing before the test starts, then any settings
        /// edit, and otherwise any weighing already stored in the measurement.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (State == SensitivityState.NotStarted)
                {
                    return false;
                }

                if (_settings.HasModifications)
                {
                    return true;
                }

                if (_testResult.TestWeightMeasurement == null)
                {
                    return false;
                }

                return _testResult.TestWeightMeasurement?.EmptyPanWeighing != null || _testResult.TestWeightMeasurement?.TestWeightWeighing != null || ((McSensitivityTestMeasurement)_testResult.TestWeightMeasurement)?.WithoutTestWeightWeighing != null;
            }
        }

        #endregion

        #region Computing task runners

        #region State machine execution

        /// <summary>
        /// The flag is first taken from the cached balance info. The balance is asked only when
        /// that says the model is not approved.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            _isApprovedModel = _balanceInfo.IsApprovedModel;

            if (!_isApprovedModel)
            {
                try
                {
                    _isApprovedModel = await Balance.IsApprovedModel(cancellationToken);
                }
                catch (ConnectorException)
                {
                    // A connector failure is not thrown. It marks the instrument as busy and
                    // finishes the test, and the check after base activation then completes the
                    // activity.
                    ErrorState = ErrorState.InstrumentBusy;
                    State = SensitivityState.Finished;
                }
                catch (Exception exception)
                {
                    throw new Exception(Text.InstrumentBusyInstruction, exception);
                }
            }


            // Base activation runs in both the success and the busy case, so the busy outcome is
            // checked afterwards.
            await base.OnActivatedAsync(cancellationToken);

            // Raises completion at once when the run ended as busy without a result, because no
            // state machine pass will reach the Finish request.
            if (State == SensitivityState.Finished && Result == ExecutorResult.NotAvailable && ErrorState == ErrorState.InstrumentBusy)
            {
                RaiseCompleted();
            }
        }

        /// <summary>
        /// Runs one pass. It first takes the pending request and clears it so each request is
        /// handled only once. It then reads the weight and sets ErrorState and the range flags, and
        /// finally advances at most one state. A state set in this pass is acted on in the next
        /// pass.
        /// </summary>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            var request = AsyncRequest;
            AsyncRequest = AsyncRequest.None;

            // Undo works only while a measurement exists. After the last sample is removed, the
            // remaining weighings choose the step. If the test weight weighing remains, the test
            // awaits the without-weight takeover. If only the empty pan remains, it awaits the
            // weight takeover. Otherwise it asks again to confirm an empty pan.
            if (request == AsyncRequest.Undo && _testResult.TestWeightMeasurement != null)
            {
                _testResult.UndoAddWeightSample();

                if (WithTestWgtVisible)
                {
                    State = SensitivityState.AwaitingWithoutWeightTakeoverRequest;
                }
                else if (EmptyPanVisible)
                {
                    State = SensitivityState.AwaitingWeightTakeoverRequest;
                }
                else
                {
                    State = SensitivityState.AwaitingPanEmptyConfirmation;
                }
            }

            // The weight is read on every pass, but it is checked only outside the two states
            // below. In those states ErrorState keeps its earlier value.
            var currentWeightSample = await WeightProvider.GetCurrentWeight(cancellationToken);
            var isInLoadRange = false;
            var isInUnloadRange = false;
            decimal? currentCellTemperature = null;

            if (State != SensitivityState.ReadyToFinish && State != SensitivityState.SettingsConfirmed)
            {
                if (!_isApprovedModel)
                {
                    try
                    {
                        // A NullReferenceException here only means no temperature is available.
                        // currentCellTemperature then stays null and the report shows N/A.
                        currentCellTemperature = await Balance.GetLoadCellTemperature(cancellationToken);
                    }
                    catch (NullReferenceException)
                    {
                        // No cell temperature is neither error nor warning
                    }
                }

                // A reading with no unit passes this check. A wrong unit takes priority over an
                // invalid weight, so only one error is reported.
                if (currentWeightSample.DisplayUnit != Unit.None && currentWeightSample.DisplayUnit != Settings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if ((currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal) && State != SensitivityState.SwitchingMode)
                {
                    // Do not enforce error in case SwitchingMode to not disturb state machine after cancellation of sensitivity test.

                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;

                    if(currentWeightSample.Reading != null)
                    {
                        // Example with a 100 g test weight: load range is IsInRange(100 g, 10 g),
                        // and unload range is a reading of at most 90 g. Both flags stay false
                        // whenever an error was found.
                        isInLoadRange = currentWeightSample.Reading.IsInRange(TestWeight, new Weight(TestWeight.Gram * Deflection));
                        isInUnloadRange = currentWeightSample.Reading.Gram <= TestWeight.Gram - (TestWeight.Gram * Deflection);
                    }
                   
                }
            }

            switch (State)
            {
                case SensitivityState.SettingsConfirmed:
                    // The mode switch must succeed before the test moves on. If it returns false,
                    // the state stays SettingsConfirmed and a new ConfirmSettings request is
                    // needed.
                    if (request == AsyncRequest.ConfirmSettings)
                    {
                        _testResult.Reset(Settings.Tolerance);

                        if (await SwitchBalanceMode(cancellationToken))
                        {
                            // A new measurement is created only when none is pending. An existing
                            // pending measurement is kept after the reset.
                            if (_testResult.PendingMeasurement == null)
                            {
                                _testResult.SetNewMeasurement(_settings.ReferenceWeight, _settings.TestWeightD);
                            }

                            State = SensitivityState.AwaitingPanEmptyConfirmation;
                        }
                    }
                    break;
                // Zeroing is started only by an explicit empty-pan confirmation. Zeroing shows
                // while the balance zeroes, and AwaitingPanEmpty is set only when zeroing
                // completes.
                case SensitivityState.AwaitingPanEmptyConfirmation:
                    if (request == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // A linked source lets the outer token cancel the zeroing. The outer
                            // token's registration is disposed when this block ends, so the
                            // callback does not stay attached to the outer token.
                            using (_subTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = SensitivityState.Zeroing;
                                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(_subTaskCancellationToken.Token);
                                }
                                State = SensitivityState.AwaitingPanEmpty;
                            }
                        }
                        catch (ConnectorException)
                        {
                            // Connector and timeout failures both end the test with a Timeout
                            // result. CreateRecord later reports that result as a timeout.
                            Result = ExecutorResult.Timeout;
                            State = SensitivityState.ReadyToFinish;
                            throw; // Rethrow for Operation.OperationState.IsReady = false
                        }
                        catch (TimeoutException)
                        {
                            Result = ExecutorResult.Timeout;
                            State = SensitivityState.ReadyToFinish;

                        }
                        catch (OperationCanceledException)
                        {
                            // Cancelling through the outer token ends the test as Canceled instead
                            // of passing the exception up.
                            Result = ExecutorResult.Canceled;
                            State = SensitivityState.ReadyToFinish;
                        }
                    }
                    break;
                case SensitivityState.AwaitingPanEmpty:
                    // The countdown starts as soon as zeroing has finished. When it ends,
                    // TakeWeight moves the test on from the next state without user input.
                    _stabilizationTimer.Initialize(McSensitivityTestSettings.StabilizationTime, 1000);
                    State = SensitivityState.AwaitingEmptyTakeoverRequest;
                    break;
                case SensitivityState.AwaitingEmptyTakeoverRequest:
                    // An invalid reading stops the countdown and parks the test until the weight
                    // is valid again. A TakeWeight request from the user or the timer moves the
                    // test on to the stability check.
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        _stabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight;
                    }
                    else if (request == AsyncRequest.TakeWeight)
                    {
                        State = SensitivityState.AwaitingEmptyStability;
                    }
                    break;
                case SensitivityState.AwaitingEmptyStability:
                    // In the stability states the weighing is taken from the first valid and
                    // stable sample read at the start of a pass, and the timer is ended first so it
                    // does not fire TakeWeight again.
                    _stabilizationTimer.End();
                    if (ErrorState != ErrorState.NoError || !currentWeightSample.IsStable)
                    {
                        break;
                    }
                    ((McSensitivityTestMeasurement)_testResult.PendingMeasurement).SetEmptyPanWeighing(currentWeightSample, currentCellTemperature);
                    // Console.Beep is supported only on Windows, so other platforms skip the
                    // audible signal.
                    if (OperatingSystem.IsWindows())
                    {
                        Console.Beep(2637, 500);
                    }
                    State = SensitivityState.AwaitingLoad;
                    break;
                case SensitivityState.AwaitingLoad:
                    // Loading is detected from the range flag alone. With auto start active the
                    // countdown begins on its own; otherwise the test waits for the user.
                    if (isInLoadRange)
                    {
                        if (McSensitivityTestSettings.AutoStartSelection == AutoStart.Active)
                        {
                            _stabilizationTimer.Initialize(McSensitivityTestSettings.StabilizationTime, 1000);
                            State = SensitivityState.AwaitingWeightTakeoverRequestTimed;
                        }
                        else
                        {
                            State = SensitivityState.AwaitingWeightTakeoverRequest;
                        }
                    }
                    break;
                case SensitivityState.AwaitingWeightTakeoverRequestTimed:
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        _stabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight;
                    }
                    else
                    {
                        // The two checks are not chained. If the load leaves the range and a
                        // TakeWeight request arrives in the same pass, the request wins and the
                        // stability check follows.
                        if (!isInLoadRange)
                        {
                            _stabilizationTimer.Stop();
                            State = SensitivityState.AwaitingLoad;
                        }

                        if (request == AsyncRequest.TakeWeight)
                        {
                            State = SensitivityState.AwaitingLoadStability;
                        }
                    }
                    break;
                // In manual mode a TakeWeight request does not weigh at once. It starts the
                // countdown and enters the timed state, where the timer's own TakeWeight leads to
                // the stability check.
                case SensitivityState.AwaitingWeightTakeoverRequest:
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        _stabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight;
                    }
                    else if (!isInLoadRange)
                    {
                        State = SensitivityState.AwaitingLoad;
                    }
                    else if (request == AsyncRequest.TakeWeight)
                    {
                        _stabilizationTimer.Initialize(McSensitivityTestSettings.StabilizationTime, 1000);
                        State = SensitivityState.AwaitingWeightTakeoverRequestTimed;
                    }
                    break;
                case SensitivityState.AwaitingLoadStability:
                    _stabilizationTimer.End();
                    if (ErrorState != ErrorState.NoError || !currentWeightSample.IsStable)
                    {
                        break;
                    }
                    ((McSensitivityTestMeasurement)_testResult.PendingMeasurement).SetTestWeightWeighing(currentWeightSample, currentCellTemperature);
                    if (OperatingSystem.IsWindows())
                    {
                        Console.Beep(1976, 500);
                    }
                    State = SensitivityState.AwaitingUnload;
                    break;
                case SensitivityState.AwaitingUnload:
                    // Unloading is detected when the reading falls to the lower edge of the load
                    // band or below, and auto start then behaves as it does for loading.
                    if (isInUnloadRange)
                    {
                        if (McSensitivityTestSettings.AutoStartSelection == AutoStart.Active)
                        {
                            _stabilizationTimer.Initialize(McSensitivityTestSettings.StabilizationTime, 1000);
                            State = SensitivityState.AwaitingWithoutWeightTakeoverRequestTimed;
                        }
                        else
                        {
                            State = SensitivityState.AwaitingWithoutWeightTakeoverRequest;
                        }
                    }
                    break;
                case SensitivityState.AwaitingWithoutWeightTakeoverRequestTimed:
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        _stabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight;
                    }
                    else if (!isInUnloadRange)
                    {
                        _stabilizationTimer.Stop();
                        State = SensitivityState.AwaitingUnload;
                    }
                    else if (request == AsyncRequest.TakeWeight)
                    {
                        State = SensitivityState.AwaitingWithoutWeightStability;
                    }
                    break;
                // Unlike the manual load step, this step does not return to AwaitingUnload when
                // the reading leaves the unload range.
                case SensitivityState.AwaitingWithoutWeightTakeoverRequest:
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        _stabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight;
                    }
                    else if (request == AsyncRequest.TakeWeight)
                    {
                        _stabilizationTimer.Initialize(McSensitivityTestSettings.StabilizationTime, 1000);
                        State = SensitivityState.AwaitingWithoutWeightTakeoverRequestTimed;
                    }
                    break;
                case SensitivityState.AwaitingWithoutWeightStability:
                    _stabilizationTimer.End();
                    if (ErrorState != ErrorState.NoError || !currentWeightSample.IsStable)
                    {
                        break;
                    }
                    ((McSensitivityTestMeasurement)_testResult.PendingMeasurement).SetWithoutTestWeightWeighing(currentWeightSample, currentCellTemperature);
                    if (OperatingSystem.IsWindows())
                    {
                        Console.Beep(2489, 500);
                    }
                    State = SensitivityState.ReadyToFinish;
                    Result = _testResult.TestResult == TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                    break;
                case SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight:
                    // The test resumes the saved state only when the reading is fully valid again.
                    // A wrong unit keeps it parked as well.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (_stabilizationTimer.Counter > 0)//if stabilization timer was counting when entering this state bc of non valid weight restart timer
                        {
                            _stabilizationTimer.Initialize(McSensitivityTestSettings.StabilizationTime, 1000);
                        }
                        State = _currentStateDuringOverload;
                    }
                    break;
                case SensitivityState.ReadyToFinish:
                    // The record is written before the state turns Finished. A failure while
                    // writing it therefore leaves the test ready to finish again.
                    if (request == AsyncRequest.Finish)
                    {
                        await CreateRecord(cancellationToken);
                        State = SensitivityState.Finished;
                    }
                    break;
            }
        }

        #endregion

        #endregion

        #region Overriding methods

        /// <summary>
        /// Only the five takeover states accept the request, and any other state throws. The
        /// request is only stored here and takes effect on the next state machine pass.
        /// </summary>
        public override void TakeWeight()
        {
            if (State != SensitivityState.AwaitingEmptyTakeoverRequest && State != SensitivityState.AwaitingWeightTakeoverRequest && State != SensitivityState.AwaitingWeightTakeoverRequestTimed && State != SensitivityState.AwaitingWithoutWeightTakeoverRequest && State != SensitivityState.AwaitingWithoutWeightTakeoverRequestTimed)
            {
                throw new InvalidOperationException();
            }

            AsyncRequest = AsyncRequest.TakeWeight;
        }

        protected override async Task CreateRecord(CancellationToken cancellationToken)
        {
            // Parts are appended in a fixed order. Start and end balance and adjustment status
            // come before the formatted result, and other code reads parts in this sequence.
            RecordService.StartRecord(GetType().FullName);
            RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
            RecordService.AppendPart(BalanceStartStatus); // First parts must be balance and adjustment status as rest of the code expects this sequence...
            RecordService.AppendPart(AdjustmentStartStatus);
            RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
            RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

            var testReport = new FormattedResult();
            testReport.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
            testReport.AppendParameter(new Parameter { Key = "Balance:TestWeightNominalCmv", Value = FormatWeight(_settings.ReferenceWeight) });
            testReport.AppendParameter(new TranslatableParameter { Key = "Balance:WeightClass", Value = EnumToTranslatableKey.GetKey(_settings.WeightClass) });
            testReport.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });
            testReport.AppendParameter(new Parameter { Key = "Balance:StabilizationTime", Value = _settings.StabilizationTime + " " + Text.SecondUnit });
            testReport.AppendParameter(new TranslatableParameter { Key = "Balance:StartTimerOnWeightDetection", Value = EnumToTranslatableKey.GetKey(_settings.AutoStartSelection) });
            testReport.AppendTitle(new Title { Key = "Balance:MeasurementResults" });
            testReport.AppendTableHeader(new TableHeader { Keys = new[] { "Balance:Measurement", "Balance:WithoutTestWeight", "Balance:WithTestWeight", "Balance:Difference", "Balance:Timestamp", "Balance:CellTemperature" } });
            // Each row fills only its own column. A temperature is formatted with "#.00", so
            // 23.456 becomes "23.46°C" and 0.5 becomes ".50°C"; a missing value shows N/A. Row 1
            // takes its time from Timestamp, which is the measurement's timestamp.
            testReport.AppendTableRow(new TableRow { Values = new[] { "1", FormatWeight(EmptyPanWeighing), string.Empty, string.Empty, Timestamp?.ToString(), !TemperatureEmptyPan.HasValue ? Text.NA : string.Format("{0:#.00}°C", TemperatureEmptyPan) } });
            testReport.AppendTableRow(new TableRow { Values = new[] { "2", string.Empty, FormatWeight(TestWeightWeighing), string.Empty, TimestampWithTestWgt?.ToString(), !TemperatureWithTestWgt.HasValue ? Text.NA : string.Format("{0:#.00}°C", TemperatureWithTestWgt) } });
            testReport.AppendTableRow(new TableRow { Values = new[] { "3", FormatWeight(WithoutTestWeightWeighing), string.Empty, FormatWeight(Difference), TimestampWoTestWgt?.ToString(), !TemperatureWoTestWgt.HasValue ? Text.NA : string.Format("{0:#.00}°C", TemperatureWoTestWgt) } });
            testReport.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            testReport.AppendParameter(new Parameter { Key = "Balance:SensitivityOffset", Value = FormatWeight(_testResult.Deviation) });
            testReport.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });
            // A zeroing failure (Timeout result) is reported as a timeout, whatever the measured result says.
            testReport.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result == ExecutorResult.Timeout ? TestResult.Timeout : _testResult.TestResult) });
            // The record is finished before the customer report is written, so a report failure
            // cannot stop the record.
            RecordService.AppendPart(testReport);

            RecordService.FinishRecord(null);

            if (_needsCustomerReportEntry)
            {
                try
                {
                    // Any exception from the customer report is swallowed, so finishing the test
                    // does not depend on it.
                    CreateCustomerReportEntry();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds one section with three tables: settings, the three weighings, and the overall
        /// values. Weighings that are missing become empty cells rather than failing the
        /// formatting.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            var sensitivitySection = CreateReportSection();

            ICustomerReportItem tableA = ReportHelper.TableBuilder.createTable(ReportItemId.TableWeightValues.ToString(), Text.TestSettingsTitle, Text.Values);
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableA, "", Text.Testload, FormatWeight(_settings.ReferenceWeight));
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableA, "", Text.StabilizationTime, _settings.StabilizationTime + " " + Text.SecondUnit);
            sensitivitySection.addChild(ref tableA);

            ICustomerReportItem tableB = ReportHelper.TableBuilder.createTable(ReportItemId.TableMeasurements.ToString(), Text.Measurements, Text.WithoutReferenceWeightCertificate, Text.WithReferenceWeightCertificate);
            // The first and third rows share the same label and fill the without-weight column.
            // The middle row fills the with-weight column.
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableB, "", "1A", EmptyPanWeighing != null ? FormatWeight(EmptyPanWeighing) : string.Empty, string.Empty);
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableB, "", "1B", string.Empty, TestWeightWeighing != null ? FormatWeight(TestWeightWeighing) : string.Empty);
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableB, "", "1A", WithoutTestWeightWeighing != null ? FormatWeight(WithoutTestWeightWeighing) : string.Empty, string.Empty);
            sensitivitySection.addChild(ref tableB);

            ICustomerReportItem tableD = ReportHelper.TableBuilder.createTable(ReportItemId.TableResultValues.ToString(), Text.OverallResultsTitle, Text.Values);
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableD, "", Text.SensitivityOffset, FormatWeight(_testResult.Deviation));
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableD, "", Text.ManufacturerSpecification, FormatWeight(_settings.Tolerance));
            // "Specification met" is Yes only for a Passed verdict. A Timeout result is not
            // considered here, unlike in the record.
            ReportHelper.TableBuilder.addDataRowToTable((Table)tableD, "", Text.SpecificationMet, _testResult.TestResult == TestResult.Passed ? Text.Yes : Text.No);
            sensitivitySection.addChild(ref tableD);

            _customerReportFileHandler.AddDataToFile(sensitivitySection);
        }

        /// <summary>
        /// On cancel, only the section header is written, carrying the current Result and no
        /// tables.
        /// </summary>
        protected override Task OnCancelAsync()
        {
            if (_needsCustomerReportEntry)
            {
                var sensitivitySection = CreateReportSection();
                _customerReportFileHandler.AddDataToFile(sensitivitySection);
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// The section is identified by the McSensitivity enum name, and its result text is the
        /// current Result's enum name.
        /// </summary>
        private Section CreateReportSection()
        {
            var customerReportId = MassComparatorTest.McSensitivity.ToString();
            var sensitivityHeadline = Text.Sensitivity;
            var sensitivityResult = Result.ToString();
            var sensitivitySection = new Section(customerReportId, sensitivityHeadline, sensitivityResult);

            return sensitivitySection;
        }

        #endregion

    }
}
