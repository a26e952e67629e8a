/*
 * Runs a mass comparator eccentricity test as a polled state machine. RunAsync calls
 * RunStateMachine every 200 ms, and each tick reads the balance, classifies the reading and
 * advances State. The path runs from settings confirmation through zeroing and a center/off-center
 * load and unload sequence to ReadyToFinish. User actions arrive as AsyncRequest values set by
 * public methods such as TakeWeight and are consumed once per tick, and a StabilizationTimer can
 * raise the same take-weight request when its countdown finishes. On the Finish request the test
 * writes a record of start and end status, settings, measurement rows and overall result, plus an
 * optional customer report section.
 */
using PRIRONOR.Lars3.Balance.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Style.Converter;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC
{
    /// <summary>
    /// Abstract base class for execution of mass comparator eccentricity test.
    /// Hand over parameters - perform – save data.
    /// Possibility to interrupt.
    /// </summary>
    public abstract class McEccentricityBaseTestActivity : EccentricityBaseActivity
    {
        /// <summary>
        /// Settings object returned by both Settings and McEccTestSettings, so both names refer to
        /// this one instance. Its tolerance, test weight and requested count are used throughout
        /// the test.
        /// </summary>
        private readonly McEccentricityTestSettings _settings = new McEccentricityTestSettings();
        /// <summary>
        /// Countdown used for timed weight takeover. Its Counter changes are forwarded as State
        /// notifications, and its IsFinished change raises a take-weight request through
        /// TakeWeight.
        /// </summary>
        private readonly StabilizationTimer _stabilizationTimer = new StabilizationTimer();
        private readonly ICore _core;
        private readonly IBalanceInfo _balanceInfo;
        /// <summary>
        /// True when the balance is an approved model, taken from the cached balance info or
        /// queried on activation. Load cell temperature is only read when this is false.
        /// </summary>
        private bool _isApprovedModel;
        private readonly ICustomerReportFileHandler _customerReportFileHandler;
        /// <summary>
        /// Fixed at construction: true only when a customer report handler was supplied, and
        /// checked before each write to that handler.
        /// </summary>
        private readonly bool _needsCustomerReportEntry;

        /// <summary>
        /// Fraction of the test weight used as the range window. For a 200 g test weight the window
        /// is 20 g, used both for the load check around 200 g and for the zero check around 0 g,
        /// and unloading is detected at 180 g or below.
        /// </summary>
        private const decimal Deflection = 0.1m;

        /// <summary>
        /// Timed takeover state that was active when an invalid reading interrupted it, so the
        /// machine can return to the same position once the reading is valid again.
        /// </summary>
        private EccentricityState _currentStateDuringOverload;

        public McEccentricityBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, ICore core, IBalanceModeManager balanceModeManager, Balance.Weighing.IWeightProvider weightProvider, 
            Balance.Specification.ITestSpecificationProvider testSpecificationProvider,
            ICustomerReportFileHandler customerReportFileHandler = null)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            // Balance info and core are required. The customer report handler may be null, which
            // turns customer report entries off.
            if (balanceInfo == null)
                throw new ArgumentNullException(nameof(balanceInfo));
            if (core == null)
                throw new ArgumentNullException(nameof(core));
            _balanceInfo = balanceInfo;
            _core = core;
            _needsCustomerReportEntry = customerReportFileHandler != null;
            _customerReportFileHandler = customerReportFileHandler;
            // Tells the handler which report type later sections belong to; skipped when no
            // handler is given.
            _customerReportFileHandler?.SetActTypeOfCustomerReport(TypeOfReport.McEccentricity);
        }

        public override string Name => Text.ExternalEccentricityTestTitle;

        /// <summary>
        /// Creates the result on first access and stores it in BaseResult, so later reads,
        /// including the McEccTestResult cast, return the same instance.
        /// </summary>
        public override IEccentricityBaseResult EccentricityResult => BaseResult ?? (BaseResult = new McEccentricityTestResult());

        public override IEccentricityBaseSettings Settings => _settings;

        public McEccentricityTestResult McEccTestResult => (McEccentricityTestResult)EccentricityResult;

        internal McEccentricityTestSettings McEccTestSettings => (McEccentricityTestSettings)Settings;

        public int StabilizationTimeCounter => _stabilizationTimer.Counter;

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // A test cannot start without a connected core; the exception stops initialization
            // before any state is changed.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            // Clears any request left from a previous run so the first state machine tick does not
            // act on it.
            AsyncRequest = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();

            try
            {
                // Loads the specification before resetting settings to defaults. An unsupported
                // unit in the specification is rethrown as an InvalidOperationException with a
                // user-facing message and the original as inner exception.
                _settings.Specification = await TestSpecificationProvider.GetMcEccentricitySpecification(cancellationToken);
                McEccTestSettings.ResetToDefaults();
            }
            catch (Weighing.UnsupportedUnitException uue)
            {
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, uue);
            }
            _settings.ResetToDefaults();
            // The result is sized from the freshly reset settings, using the tolerance and the
            // requested number of measurements, before the base initialization runs.
            McEccTestResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Uses the cached approval flag first and only asks the balance when that flag is
            // false. A connector failure marks the instrument busy and finishes the test; any
            // other failure is rethrown wrapped with an instruction text.
            _isApprovedModel = _balanceInfo.IsApprovedModel;
            if (!_isApprovedModel)
            {
                try
                {
                    _isApprovedModel = await Balance.IsApprovedModel(cancellationToken);
                }
                catch (ConnectorException)
                {
                    ErrorState = ErrorState.InstrumentBusy;
                    State = EccentricityState.Finished;
                }
                catch (Exception ex)
                {
                    throw new Exception(Text.InstrumentBusyInstruction, ex);
                }
            }
            // Normal activation subscribes to result and timer notifications, clears issues and
            // the previous outcome, and waits for settings confirmation. It is skipped when the
            // approval query already finished the test.
            if (State != EccentricityState.Finished)
            {
                McEccTestResult.PropertyChanged += _testResult_PropertyChanged;
                _stabilizationTimer.PropertyChanged += _stabilizationTimer_PropertyChanged;
                PendingIssueProvider.ClearIssues();
                Result = ExecutorResult.NotAvailable;
                ErrorState = ErrorState.NoError;
                State = EccentricityState.AwaitingSettingsConfirmation;
            }

            await base.OnActivatedAsync(cancellationToken);

            // Completion is raised here only for the busy-instrument case, where State is
            // Finished, Result is NotAvailable and the error is InstrumentBusy. The check runs
            // after base activation; any other combination returns without raising it.
            if (State != EccentricityState.Finished || Result != ExecutorResult.NotAvailable || ErrorState != ErrorState.InstrumentBusy)
            {
                return;
            }

            RaiseCompleted();
        }

        protected override void OnDeactivate()
        {
            // Leaving the activity returns to settings confirmation, so a later activation starts
            // the sequence from the beginning.
            State = EccentricityState.AwaitingSettingsConfirmation;
        }

        protected virtual void _testResult_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of the measurement list is republished as a change of Result, so bindings
            // to the result refresh when measurements are added or undone.
            if (e.PropertyName == nameof(McEccentricityTestResult.TestMeasurements))
            {
                RaisePropertyChanged(nameof(Result));
            }
        }

        private void _stabilizationTimer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Counter ticks are published as State changes so the countdown shown with the state
            // refreshes. When the timer finishes, TakeWeight queues the take-weight request for
            // the next tick, and it throws if State is not a takeover state at that moment.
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

        /// <summary>
        /// Unsaved data exists when settings were modified or when the first measurement already
        /// has a test weight weighing. With no measurements and unmodified settings it is false.
        /// </summary>
        public override bool HasUnsavedData => _settings.HasModifications ? true : (BaseResult.TestMeasurements.Any() ? BaseResult.TestMeasurements.First().TestWeightWeighing != null : false);

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {

            // SettingsConfirmed only advances on a ConfirmSettings request, and no weight is read
            // in this state.
            State = EccentricityState.SettingsConfirmed;

            try
            {
                // Polls the state machine with a 200 ms pause until the test finishes or a Reset
                // or Repeat request stops the loop. A Reset or Repeat set during the pause is seen
                // by this condition before RunStateMachine clears the request. A cancelled token
                // ends the loop by throwing from RunStateMachine or Task.Delay.
                while (State != EccentricityState.Finished && AsyncRequest != AsyncRequest.Reset && AsyncRequest != AsyncRequest.Repeat)
                {
                    await RunStateMachine(cancellationToken);
                    await Task.Delay(200, cancellationToken);
                }

                if (State == EccentricityState.Finished)
                {
                    RaiseCompleted();
                    return;
                }

                // Reset also discards the settings, while Repeat first writes a record of the
                // current data and keeps the settings. In both cases the result and error are
                // cleared and the machine waits for settings confirmation again.
                if (AsyncRequest == AsyncRequest.Reset)
                {
                    ResetSettingsToDefault();
                }
                else if (AsyncRequest == AsyncRequest.Repeat)
                {
                    await CreateRecord(cancellationToken);
                }

                ResetInternal2();
                State = EccentricityState.AwaitingSettingsConfirmation;
            }
            catch (Exception ex)
            {
                // Any failure marks the test cancelled, resets settings and result, and returns to
                // settings confirmation. Only errors other than cancellation and connector
                // failures are shown as a busy instrument, and the exception is rethrown in every
                // case.
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = EccentricityState.AwaitingSettingsConfirmation;
                if (!(ex is OperationCanceledException) && !(ex is ConnectorException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }

        /// <summary>
        /// Opens the next measurement numbered one past the finished count, so with 0 finished the
        /// new one is number 1, and with 3 finished it is number 4.
        /// </summary>
        private void PrepareNewMeasurement()
        {
            McEccTestResult.SetNewMeasurement(BaseResult.NumberOfTestMeasurementsFinished + 1);
        }

        /// <summary>
        /// Maps the finished count to the position to load next. Even counts give center, and
        /// counts 1, 3, 5 and 7 give left front, left rear, right rear and right front. A full run
        /// therefore alternates center and off-center over 9 positions, and counts above 8 stay on
        /// center.
        /// </summary>
        private EccentricityState GetNextLoadState()
        {
            switch (BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0: return EccentricityState.AwaitingLoadCenter;
                case 1: return EccentricityState.AwaitingLoadLeftFront;
                case 2: return EccentricityState.AwaitingLoadCenter;
                case 3: return EccentricityState.AwaitingLoadLeftRear;
                case 4: return EccentricityState.AwaitingLoadCenter;
                case 5: return EccentricityState.AwaitingLoadRightRear;
                case 6: return EccentricityState.AwaitingLoadCenter;
                case 7: return EccentricityState.AwaitingLoadRightFront;
                case 8: return EccentricityState.AwaitingLoadCenter;
                default:
                    return EccentricityState.AwaitingLoadCenter;
            }
        }

        /// <summary>
        /// Chooses the unload prompt from the finished count. Odd counts give a center unload named
        /// for the off-center position that follows (1 gives CenterLf). Even counts give the
        /// off-center position just weighed (2 gives LeftFront). 9 and any other count give the
        /// plain center unload.
        /// </summary>
        private EccentricityState GetNextUnloadState()
        {
            switch (BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 1: return EccentricityState.AwaitingUnloadCenterLf;
                case 2: return EccentricityState.AwaitingUnloadLeftFront;
                case 3: return EccentricityState.AwaitingUnloadCenterLr;
                case 4: return EccentricityState.AwaitingUnloadLeftRear;
                case 5: return EccentricityState.AwaitingUnloadCenterRr;
                case 6: return EccentricityState.AwaitingUnloadRightRear;
                case 7: return EccentricityState.AwaitingUnloadCenterRf;
                case 8: return EccentricityState.AwaitingUnloadRightFront;
                case 9: return EccentricityState.AwaitingUnloadCenter;
                default:
                    return EccentricityState.AwaitingUnloadCenter;
            }
        }

        /// <summary>
        /// Same position sequence as GetNextLoadState, returning the timed takeover state used
        /// while the stabilization countdown runs.
        /// </summary>
        private EccentricityState GetNextAwaitWeightTakeOverTimedState()
        {
            switch (BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0: return EccentricityState.AwaitingWeightTakeoverRequestCenterTimed;
                case 1: return EccentricityState.AwaitingWeightTakeoverRequestLeftFrontTimed;
                case 2: return EccentricityState.AwaitingWeightTakeoverRequestCenterTimed;
                case 3: return EccentricityState.AwaitingWeightTakeoverRequestLeftRearTimed;
                case 4: return EccentricityState.AwaitingWeightTakeoverRequestCenterTimed;
                case 5: return EccentricityState.AwaitingWeightTakeoverRequestRightRearTimed;
                case 6: return EccentricityState.AwaitingWeightTakeoverRequestCenterTimed;
                case 7: return EccentricityState.AwaitingWeightTakeoverRequestRightFrontTimed;
                case 8: return EccentricityState.AwaitingWeightTakeoverRequestCenterTimed;
                default:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenterTimed;
            }
        }

        /// <summary>
        /// Same position sequence as GetNextLoadState, returning the takeover state that waits for
        /// a manual take-weight request.
        /// </summary>
        private EccentricityState GetNextAwaitWeightTakeOverState()
        {
            switch (BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0: return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                case 1: return EccentricityState.AwaitingWeightTakeoverRequestLeftFront;
                case 2: return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                case 3: return EccentricityState.AwaitingWeightTakeoverRequestLeftRear;
                case 4: return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                case 5: return EccentricityState.AwaitingWeightTakeoverRequestRightRear;
                case 6: return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                case 7: return EccentricityState.AwaitingWeightTakeoverRequestRightFront;
                case 8: return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                default:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenter;
            }
        }

        /// <summary>
        /// Same position sequence as GetNextLoadState, returning the state that waits for a stable
        /// reading at that position; count 9 and higher map to center.
        /// </summary>
        private EccentricityState GetNextAwaitingLoadStability()
        {
            switch (BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0: return EccentricityState.AwaitingLoadStabilityCenter;
                case 1: return EccentricityState.AwaitingLoadStabilityLeftFront;
                case 2: return EccentricityState.AwaitingLoadStabilityCenter;
                case 3: return EccentricityState.AwaitingLoadStabilityLeftRear;
                case 4: return EccentricityState.AwaitingLoadStabilityCenter;
                case 5: return EccentricityState.AwaitingLoadStabilityRightRear;
                case 6: return EccentricityState.AwaitingLoadStabilityCenter;
                case 7: return EccentricityState.AwaitingLoadStabilityRightFront;
                case 8: return EccentricityState.AwaitingLoadStabilityCenter;
                case 9: return EccentricityState.AwaitingLoadStabilityCenter;
                default:
                    return EccentricityState.AwaitingLoadStabilityCenter;
            }
        }

        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // Reads and clears the pending request in one step so each request is handled by at
            // most one tick; a request set after this read is kept for the next tick.
            var asyncRequest = AsyncRequest;
            AsyncRequest = AsyncRequest.None;

            // Undo removes the last sample and steps back. It goes to the empty pan confirmation
            // when nothing is finished any more, otherwise to the unload prompt for the new
            // finished count. Undo with no measurements is ignored.
            if (asyncRequest == AsyncRequest.Undo && BaseResult.TestMeasurements.Any())
            {
                BaseResult.UndoAddWeightSample();

                State = BaseResult.NumberOfTestMeasurementsFinished == 0 ? EccentricityState.AwaitingPanEmptyConfirmation : GetNextUnloadState();
            }

            IWeightSample currentWeightSample = null;

            bool isInLoadRange = false,
                isInZeroRange = false;

            decimal? currentCellTemperature = null;

            // No weight is read while waiting for settings confirmation or for the final Finish
            // request; in those states the sample stays null and both range flags stay false.
            if (State != EccentricityState.ReadyToFinish && State != EccentricityState.SettingsConfirmed)
            {
                currentWeightSample = await WeightProvider.GetCurrentWeight(cancellationToken);
                // A NullReferenceException from the temperature read leaves the temperature null,
                // which the record shows as not available.
                if (!_isApprovedModel)
                {
                    try
                    {
                        currentCellTemperature = await Balance.GetLoadCellTemperature(cancellationToken);
                    }
                    catch (System.NullReferenceException)
                    {

                    }
                }
                // A display unit other than None that differs from the test unit is reported
                // first. Next comes a missing reading or a load range other than Normal, except
                // during a mode switch; otherwise there is no error. Range flags are only computed
                // with no error and a reading present, so any error leaves both false.
                if (currentWeightSample.DisplayUnit != Weighing.Unit.None && currentWeightSample.DisplayUnit != _settings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if ((currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal) && State != EccentricityState.SwitchingMode)
                {
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;
                    if (currentWeightSample.Reading != null)
                    {
                        // Both checks pass 10 % of the test weight as the window. For a 50 g test
                        // weight that is 5 g, applied around 50 g for the load check and around
                        // zero for the empty check.
                        isInLoadRange = currentWeightSample.Reading.IsInRange(_settings.TestWeight, new Weight(_settings.TestWeight.Gram * Deflection));
                        isInZeroRange = currentWeightSample.Reading.IsInRange(Weight.Zero, new Weight(Settings.TestWeight.Gram * Deflection));
                    }
                }
            }
            switch (State)
            {
                case EccentricityState.SettingsConfirmed:

                    // Confirmation resets the result with the current settings, then switches the
                    // balance to user mode and reports the switch progress through State.
                    // Cancellation during the switch ends this tick without reading the start
                    // status or leaving the mode states.
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        BaseResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);

                        try
                        {
                            await BalanceModeManager.EnsureModeAsync(BalanceMode.User, state => State = state == BalanceModeManagerState.Switching ? EccentricityState.SwitchingMode : EccentricityState.AwaitingModeResult, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                        // The start status is captured here so CreateRecord can append it next to
                        // the end status. A new measurement is only prepared if none is pending
                        // yet.
                        await GetStatusAtStart(cancellationToken);

                        if (McEccTestResult.PendingMeasurement == null)
                            PrepareNewMeasurement();
                        State = EccentricityState.AwaitingPanEmptyConfirmation;
                    }

                    break;

                case EccentricityState.AwaitingPanEmptyConfirmation:

                    // Zeroing runs under its own token source, which the outer token cancels
                    // through a registration. Connector failures mark the zero as failed, set
                    // ReadyToFinish and are rethrown, so RunAsync's handler resets the test. A
                    // timeout or cancellation also marks it failed but stays in ReadyToFinish to
                    // wait for Finish.
                    if (asyncRequest == AsyncRequest.ConfirmEmptyPan)
                    {
                        try
                        {
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = EccentricityState.Zeroing;
                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }
                                State = EccentricityState.AwaitingEmptyStability;
                            }
                        }
                        catch (PRIRONOR.Lars3.Connector.ConnectorException)
                        {
                            McEccTestResult.EccTestResult = EccTestResult.ZeroFailed;
                            Result = ExecutorResult.Timeout;
                            State = EccentricityState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            McEccTestResult.EccTestResult = EccTestResult.ZeroFailed;
                            Result = ExecutorResult.Timeout;
                            State = EccentricityState.ReadyToFinish;
                        }
                        catch (OperationCanceledException)
                        {
                            McEccTestResult.EccTestResult = EccTestResult.ZeroFailed;
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.ReadyToFinish;
                        }
                    }
                    break;

                case EccentricityState.AwaitingEmptyStability:

                    // The empty pan must read stable and within the zero window before the next
                    // load prompt is shown.
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        State = GetNextLoadState();
                    }
                    break;

                case EccentricityState.AwaitingLoadLeftFront:
                case EccentricityState.AwaitingLoadLeftRear:
                case EccentricityState.AwaitingLoadRightRear:
                case EccentricityState.AwaitingLoadRightFront:
                case EccentricityState.AwaitingLoadCenter:
                    // Once the load reaches the test weight window, auto start begins the
                    // stabilization countdown at once; otherwise the machine waits for a manual
                    // take-weight request.
                    if (isInLoadRange)
                    {
                        if (McEccTestSettings.AutoStartSelection == AutoStart.Active)
                        {
                            _stabilizationTimer.Initialize(McEccTestSettings.StabilizationTime, 1000);
                            State = GetNextAwaitWeightTakeOverTimedState();
                        }
                        else
                        {
                            State = GetNextAwaitWeightTakeOverState();
                        }
                    }
                    break;

                case EccentricityState.AwaitingWeightTakeoverRequestCenterTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftFrontTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRearTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRearTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFrontTimed:
                    // An invalid reading pauses the countdown and parks the state for later
                    // resumption. Leaving the load window stops the countdown and returns to the
                    // load prompt. A take-weight request, from the user or the finished timer, is
                    // checked last and wins over that fallback in the same tick.
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        _stabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = EccentricityState.AwaitingWeightTakeoverRequestNoValidWeight;
                        break;
                    }
                    if (!isInLoadRange)
                    {
                        _stabilizationTimer.Stop();
                        State = GetNextLoadState();
                    }
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        State = GetNextAwaitingLoadStability();
                    }
                    break;

                case EccentricityState.AwaitingWeightTakeoverRequestLeftFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFront:
                case EccentricityState.AwaitingWeightTakeoverRequestCenter:
                    // Leaving the load window returns to the load prompt, but a take-weight
                    // request in the same tick still starts the countdown and moves to the timed
                    // state, since it is checked last.
                    if (!isInLoadRange)
                    {
                        State = GetNextLoadState();
                    }
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        _stabilizationTimer.Initialize(McEccTestSettings.StabilizationTime, 1000);
                        State = GetNextAwaitWeightTakeOverTimedState();
                    }
                    break;

                case EccentricityState.AwaitingLoadStabilityLeftFront:
                case EccentricityState.AwaitingLoadStabilityLeftRear:
                case EccentricityState.AwaitingLoadStabilityRightRear:
                case EccentricityState.AwaitingLoadStabilityRightFront:
                case EccentricityState.AwaitingLoadStabilityCenter:
                    // The first valid and stable sample in this step is stored as the pending
                    // measurement. The finished-count is then compared to the requested number to
                    // choose between the next unload prompt and ReadyToFinish.
                    _stabilizationTimer.End();
                    // The timer is ended on every tick of this step; the step repeats without
                    // storing anything while there is any error or the reading is unstable.
                    if (ErrorState != ErrorState.NoError || !currentWeightSample.IsStable)
                    {
                        break;
                    }
                    // The temperature is null for approved models or when its read failed. The
                    // beep pitch follows the finished count.
                    McEccTestResult.SetPendingMeasurement(currentWeightSample, currentCellTemperature);
                    Beep(BaseResult.NumberOfTestMeasurementsFinished);

                    if (BaseResult.NumberOfTestMeasurementsFinished < _settings.NumberOfTestsRequested)
                    {
                        State = GetNextUnloadState();
                        PrepareNewMeasurement();
                    }
                    else
                    {
                        // After the requested number of measurements, the overall pass state
                        // decides the executor result and the machine waits for the Finish
                        // request.
                        Result = BaseResult.TestResult == TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                        State = EccentricityState.ReadyToFinish;
                    }
                    break;

                case EccentricityState.AwaitingWeightTakeoverRequestNoValidWeight:
                    // Waits while any error remains, including a wrong unit. Once the reading is
                    // valid, the countdown restarts from the full stabilization time if it had not
                    // reached zero, and the parked timed state is restored.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (_stabilizationTimer.Counter > 0)
                        {
                            _stabilizationTimer.Initialize(McEccTestSettings.StabilizationTime, 1000);
                        }
                        State = _currentStateDuringOverload;
                    }
                    break;

                case EccentricityState.AwaitingUnloadLeftFront:
                case EccentricityState.AwaitingUnloadLeftRear:
                case EccentricityState.AwaitingUnloadRightRear:
                case EccentricityState.AwaitingUnloadRightFront:
                case EccentricityState.AwaitingUnloadCenter:
                case EccentricityState.AwaitingUnloadCenterLf:
                case EccentricityState.AwaitingUnloadCenterLr:
                case EccentricityState.AwaitingUnloadCenterRr:
                case EccentricityState.AwaitingUnloadCenterRf:
                    // The next load prompt follows once the weight leaves the load window or drops
                    // to the test weight minus 10 % or below. For a 100 g test weight that
                    // threshold is 90 g.
                    if (!isInLoadRange)
                    {
                        State = GetNextLoadState();
                    }
                    if (ErrorState == ErrorState.NoError && currentWeightSample != null && currentWeightSample.Reading <= Settings.TestWeight - new Weight(Settings.TestWeight.Gram * Deflection))
                    {
                        State = GetNextLoadState();
                    }
                    break;
                case EccentricityState.ReadyToFinish:
                    // Only the Finish request writes the record; the state then becomes Finished,
                    // which ends the RunAsync loop and raises completion.
                    if( asyncRequest == AsyncRequest.Finish )
                    {
                        await CreateRecord( cancellationToken );
                        State = EccentricityState.Finished;
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores balance and adjustment status at test start; CreateRecord appends them before the
        /// status read at the end.
        /// </summary>
        protected virtual async Task GetStatusAtStart(CancellationToken cancellationToken)
        {
            BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
            AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);

        }

        public override void ResetSettingsToDefault()
        {
            _settings.ResetToDefaults();
        }

        /// <summary>
        /// Full reset: settings back to defaults, followed by the result, error and issue reset
        /// that Repeat also uses.
        /// </summary>
        protected override void ResetInternal()
        {
            ResetSettingsToDefault();
            ResetInternal2();
        }

        /// <summary>
        /// Clears issues, result and error but keeps the settings, so a repeated test runs with the
        /// same parameters.
        /// </summary>
        private void ResetInternal2()
        {
            PendingIssueProvider.ClearIssues();
            BaseResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
        }

        /// <summary>
        /// Accepted only in the manual, timed and empty takeover states; in any other state it
        /// throws. The request is acted on by the next state machine tick.
        /// </summary>
        public override void TakeWeight()
        {
            if (State != EccentricityState.AwaitingWeightTakeoverRequestCenter && State != EccentricityState.AwaitingWeightTakeoverRequestLeftFront && State != EccentricityState.AwaitingWeightTakeoverRequestLeftRear && State != EccentricityState.AwaitingWeightTakeoverRequestRightRear && State != EccentricityState.AwaitingWeightTakeoverRequestRightFront && State != EccentricityState.AwaitingEmptyTakeoverRequest
                && State != EccentricityState.AwaitingWeightTakeoverRequestCenterTimed && State != EccentricityState.AwaitingWeightTakeoverRequestLeftFrontTimed && State != EccentricityState.AwaitingWeightTakeoverRequestLeftRearTimed && State != EccentricityState.AwaitingWeightTakeoverRequestRightRearTimed && State != EccentricityState.AwaitingWeightTakeoverRequestRightFrontTimed
                )
                throw new InvalidOperationException();

            AsyncRequest = AsyncRequest.TakeWeight;
        }

        /// <summary>
        /// Cleans up the stabilization timer after the base finish logic has run.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            _stabilizationTimer.Cleanup();
        }

        /// <summary>
        /// Builds the test record from start and end status, a settings section, one row per
        /// measurement and the overall result. The record is finished before the optional customer
        /// report entry, and any exception from that entry is swallowed so it does not propagate.
        /// </summary>
        private async Task CreateRecord(CancellationToken cancellationToken)
        {
            RecordService.StartRecord(GetType().FullName);

            RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

            RecordService.AppendPart(BalanceStartStatus);
            RecordService.AppendPart(AdjustmentStartStatus);
            RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
            RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));
            var result = new FormattedResult();
            result.AppendTitle(new Title() { Key = "Balance:TestSettingsTitle" });
            result.AppendParameter(new Parameter() { Key = "Balance:TestWeightTitle", Value = FormatWeight(_settings.TestWeight) });
            result.AppendParameter(new Parameter() { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });
            result.AppendParameter(new Parameter() { Key = "Balance:StabilizationTime", Value = _settings.StabilizationTime + " " + Properties.Text.SecondUnit });
            result.AppendParameter(new TranslatableParameter() { Key = "Balance:WeighingPanType", Value = EnumToTranslatableKey.GetKey(_settings.PanTypeSelection) });
            result.AppendParameter(new TranslatableParameter() { Key = "Balance:StartTimerOnWeightDetection", Value = EnumToTranslatableKey.GetKey(_settings.AutoStartSelection) });
            result.AppendTitle(new Title() { Key = "Balance:MeasurementResults" });
            result.AppendTableHeader(new TableHeader() { Keys = new[] { "Balance:Measurement", "Balance:Center", "Balance:Offcenter", "Balance:Deviation", "Balance:Position", "Balance:Timestamp", "Balance:CellTemperature" } });
            // Deviation and position are filled only for center measurements after the first.
            // Temperature shows a not-available key when missing or flagged, otherwise two
            // decimals with a °C suffix.
            foreach (McEccentricityTestMeasurement measurement in BaseResult.TestMeasurements)
                result.AppendTableRow(new TranslatableTableRow()
                {
                    Values = new[] { measurement.Position.ToString(),
                        measurement.CenterWeight != null ? FormatWeight(measurement.CenterWeight) : string.Empty,
                        measurement.OffCenterWeight != null ? FormatWeight(measurement.OffCenterWeight) : string.Empty,
                        measurement.IsCenterPosition && measurement.Position > 1 ? FormatWeight(measurement.Deviation) : string.Empty,
                        measurement.IsCenterPosition && measurement.Position > 1 ? measurement.PanLocationKey : string.Empty,
                        measurement.Timestamp?.ToString(),
                        !measurement.Temperature.HasValue ? "Balance:NA" : measurement.IsTemperatureNa ? "Balance:NA" : $"{measurement.Temperature:#.00}°C" }
                });

            result.AppendTitle(new Title() { Key = "Balance:OverallResultsTitle" });
            result.AppendParameter(new Parameter() { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });
            result.AppendParameter(new Parameter() { Key = "Balance:Deviation", Value = FormatWeight(McEccTestResult.EccentricityDeviationAbs) });
            // A zeroing failure (Timeout result) is reported as a timeout instead of the measured
            // pass or fail result.
            result.AppendParameter(new TranslatableParameter() { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result == ExecutorResult.Timeout ? TestResult.Timeout : BaseResult.TestResult) });
            RecordService.AppendPart(result);
            RecordService.FinishRecord(null);

            if (_needsCustomerReportEntry)
            {
                try
                {
                    CreateCustomerReportEntry();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Builds a section with settings, measurement and overall result tables and hands it to
        /// the customer report handler; called only when a handler was supplied.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            Section result = CreateReportSection();

            ICustomerReportItem settingsTable = TableBuilder.createTable(ReportItemId.TestSettings.ToString(),
                Text.TestSettingsTitle,
                Text.Values);

            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.Testload, FormatWeight(_settings.TestWeight));
            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.StabilizationTime, _settings.StabilizationTime + " " + Text.SecondUnit);
            // The pan type is written as the Name of its display attribute, converted with the
            // invariant culture.
            object objPanType = new EnumToDisplayAttributeConverter().Convert(_settings.PanTypeSelection, typeof(PanType), "Name", System.Globalization.CultureInfo.InvariantCulture);
            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.WeighingPanType, (string)objPanType);
            result.addChild(ref settingsTable);

            ICustomerReportItem measurementsTable = TableBuilder.createTable(ReportItemId.Measurements.ToString(),
                Text.Measurements,
                Text.Values,
                Text.Values);
            // Each row is labelled by its position through GetPanLocation and shows the center and
            // off-center weights, empty when absent.
            foreach (McEccentricityTestMeasurement measurement in BaseResult.TestMeasurements)
                TableBuilder.addDataRowToTable((Table)measurementsTable, "", GetPanLocation(measurement.Position),
                    measurement.CenterWeight != null ? FormatWeight(measurement.CenterWeight) : string.Empty,
                    measurement.OffCenterWeight != null ? FormatWeight(measurement.OffCenterWeight) : string.Empty);

            result.addChild(ref measurementsTable);

            ICustomerReportItem overallResultsTable = TableBuilder.createTable(ReportItemId.OverAllResults.ToString(),
                Text.OverallResultsTitle,
                Text.Values);
            TableBuilder.addDataRowToTable((Table)overallResultsTable, "", Text.EccentricityDeviation, FormatWeight(McEccTestResult.EccentricityDeviationAbs));
            TableBuilder.addDataRowToTable((Table)overallResultsTable, "", Text.ManufacturerSpecification, FormatWeight(_settings.Tolerance));
            TableBuilder.addDataRowToTable((Table)overallResultsTable, "", Text.SpecificationMet, BaseResult.TestResult == TestResult.Passed ? Text.Yes : Text.No);
            result.addChild(ref overallResultsTable);
         
            _customerReportFileHandler.AddDataToFile(result);
        }

        /// <summary>
        /// Positions 2, 4, 6 and 8 are the off-center measurements produced by GetNextLoadState;
        /// every other position is reported as center.
        /// </summary>
        private string GetPanLocation(int position)
        {
            switch (position)
            {
                case 2:
                    return Text.Leftfront;
                    
                case 4:
                    return Text.Leftrear;
                   
                case 6:
                    return Text.Rightrear;
                    
                case 8:
                    return Text.Rightfront;
                default:
                    return Text.Center;
            }
        }

        /// <summary>
        /// Plays a 500 ms tone whose pitch depends on the finished measurement count, with the
        /// default pitch for counts without a case. The tone is only played on Windows.
        /// </summary>
        private static void Beep(int sequence)
        {
            int frequency = 1174;
            switch (sequence)
            {
                case 2:
                case 8:
                    frequency = 880;
                    break;

                case 3:
                    frequency = 987;
                    break;

                case 4:
                    frequency = 739;
                    break;

                case 5:
                case 7:
                    frequency = 783;
                    break;

                case 6:
                    frequency = 587;
                    break;

                default:
                    break;
            }

            if (OperatingSystem.IsWindows())
            {
                Console.Beep(frequency, 500);
            }
        }

        /// <summary>
        /// A cancelled test still adds a section to the customer report, carrying only the test
        /// name, title and current result, without tables.
        /// </summary>
        protected override Task OnCancelAsync()
        {
            if (_needsCustomerReportEntry)
            {
                Section result = CreateReportSection();
                _customerReportFileHandler.AddDataToFile(result);
            }
            return Task.FromResult(0);
        }
        /// <summary>
        /// Section header shared by finished and cancelled reports; its result text is the current
        /// executor result.
        /// </summary>
        private Section CreateReportSection()
        {
            return new Section(MassComparatorTest.McEccentricity.ToString(), Text.Eccentricity, Result.ToString());
        }
    }
}
