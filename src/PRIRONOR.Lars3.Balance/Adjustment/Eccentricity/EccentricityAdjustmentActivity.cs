/*
 * Runs an eccentricity test on a connected balance: after settings are confirmed it switches the
 * balance to service mode, zeroes it, then walks the operator through loading, taking over and
 * unloading a test weight at center, left, rear, right, front and center again, and finally writes
 * a record. RunAsync polls RunStateMachine every 200 ms, and each step reads one weight sample and
 * reacts to the State field and to the AsyncRequest set by public methods such as TakeWeight,
 * Reset or Finish. The settings and the result object are shared by every step: the
 * finished-measurement count in the result picks the next position, and the first stable center
 * reading becomes the reference that later loads are compared against.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Logging;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.Adjustment.Eccentricity
{
    /// <summary>
    /// Eccentricity test activity whose lifecycle is initialize, activate, then RunAsync until
    /// finished, reset or repeated; public request methods only set AsyncRequest, and the polling
    /// loop acts on it.
    /// </summary>
    public class EccentricityAdjustmentActivity : EccentricityBaseActivity
    {
        /// <summary>
        /// Used only to require a connected core before initialization.
        /// </summary>
        private readonly ICore _core;
        private readonly IBalance _balance;
        /// <summary>
        /// Asked during activation whether a named document is available, which feeds
        /// HasDosingSystem.
        /// </summary>
        private readonly IMediaManager _mediaManager;

        public override string Name => Text.EccentricityAdjustmentTitle;

        /// <summary>
        /// Holds the test weight, tolerance, unit, reference center weight and requested test
        /// count; changes to its MeasurementUnit are re-raised as DisplayUnit notifications.
        /// </summary>
        private readonly EccentricityAdjustmentBaseSettings _settings = new EccentricityAdjustmentBaseSettings();

        public override IEccentricityBaseResult EccentricityResult { get { return _testResult; } }
        public override IEccentricityBaseSettings Settings { get { return _settings; } }

        /// <summary>
        /// Exposed for binding; RaisePropertyChanged("ResultTolerance") is called after the unit
        /// changes so views re-read it in the new unit.
        /// </summary>
        public Weight ResultTolerance { get { return Settings.Tolerance; } }

        private Logger _logger = new Logger();

        /// <summary>
        /// Collects the measurements in order; its NumberOfTestMeasurementsFinished drives every
        /// Get*State helper and decides when the test is complete.
        /// </summary>
        private readonly EccentricityAdjustmentResult _testResult = new EccentricityAdjustmentResult();
        /// <summary>
        /// Updated only by Reset while settings are still awaiting confirmation.
        /// </summary>
        public Unit DisplayUnit = Unit.None;

        /// <summary>
        /// Set in OnActivateAsync from the balance's entry list; false whenever that lookup throws.
        /// </summary>
        public bool HasDosingSystem;

        public EccentricityAdjustmentActivity(IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, ICore core, IMediaManager mediaManager)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            // The balance is also passed to the base class, but it is checked here because
            // OnActivateAsync uses the local copy.
            if (core == null) { throw new ArgumentNullException("core"); }
            if (balance == null) { throw new ArgumentNullException("balance"); }
            if (mediaManager == null) { throw new ArgumentNullException("mediaManager"); }

            _core = core;
            _balance = balance;
            _mediaManager = mediaManager;

            // Subscribed for the life of the object; no unsubscription exists in this class.
            _settings.PropertyChanged += _settings_PropertyChanged;
        }

        private void _settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only unit changes are forwarded; other settings changes raise nothing here.
            if (e.PropertyName == "MeasurementUnit")
            {
                RaisePropertyChanged("DisplayUnit");
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Fails fast before any balance communication, so a disconnected core never reaches
            // the specification or unit queries below.
            if (_core.CoreState != CoreState.Connected) { throw new ConnectionRequiredException(); }

            // Clears any request left from an earlier run so the first state machine step does not
            // act on it.
            AsyncRequest = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();

            try
            {
                // The specification must be loaded before the unit is set and the defaults are
                // applied, since the settings derive their values from it.
                _settings.Specification = await TestSpecificationProvider.GetEccentricitySpecification(cancellationToken);
            }
            catch (UnsupportedUnitException e)
            {
                // Rewrapped so callers see an invalid operation with a localized message while
                // keeping the original as inner exception.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            try
            {
                var displayUnit = await GetDisplayUnitAsync(cancellationToken);
                // An unsupported balance unit is not fatal: the error state is flagged and the
                // test falls back to grams, so the settings still get a usable unit.
                if (!displayUnit.IsSupported())
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                    displayUnit = Unit.Gram;
                }

                _settings.SetMeasurementUnit(displayUnit);
            }
            catch (Exception ex)
            {
                // Any failure to read the unit leaves the previous measurement unit in place and
                // marks the instrument as busy and not ready; initialization still continues.
                ErrorState = ErrorState.InstrumentBusy;
                State = EccentricityState.InstrumentNotReady;
                _logger.Error(ex.Message);
            }

            RaisePropertyChanged("ResultTolerance");

            // Defaults are applied after the unit is set, and the result is reset afterwards so it
            // starts with the default tolerance and test count.
            _settings.ResetToDefaults();

            _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);

            State = EccentricityState.AwaitingSettingsConfirmation;

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Only the first entry list is examined; an empty list or a failing call throws
                // and is caught below, leaving HasDosingSystem false.
                var dosingSystemRelatedI14CodesList = _balance.GetAllI14Entries()[0];
                if (dosingSystemRelatedI14CodesList != null)
                {
                    // Because && binds tighter than ||, a "PowderDosing" entry alone yields true,
                    // while "LiquidDosing" also needs the named document to be available.
                    HasDosingSystem =
                        dosingSystemRelatedI14CodesList.Contains("PowderDosing")
                        || dosingSystemRelatedI14CodesList.Contains("LiquidDosing")
                        && _mediaManager.IsDocumentAvailable("QuantosServiceManualDocumentNumber");
                }
            }
            catch (Exception)
            {
                HasDosingSystem = false;
            }

            await base.OnActivateAsync(cancellationToken);
        }

        protected override void OnDeactivate()
        {
            // Only the state is rewound; measurements and settings stay as they are until the next
            // reset or confirmation.
            State = EccentricityState.AwaitingSettingsConfirmation;
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Changed settings always count as unsaved, even before a test has started.
                if (_settings.HasModifications)
                {
                    return true;
                }

                // A test in progress counts as unsaved only once at least one measurement has
                // finished; the waiting states before the test and the Finished state never do.
                if (State == EccentricityState.AwaitingSettingsConfirmation ||
                    State == EccentricityState.AwaitingApprovedModeSwitch ||
                    State == EccentricityState.AwaitingPanEmptyConfirmation ||
                    State == EccentricityState.Finished ||
                    _testResult.NumberOfTestMeasurementsFinished <= 0)
                {
                    return false;
                }

                return true;
            }
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Marks the start of a run; the first step then waits for a ConfirmSettings request in
            // this state.
            State = EccentricityState.SettingsConfirmed;
            try
            {
                // Reset and Repeat requests are checked here, before RunStateMachine consumes
                // AsyncRequest, so they end the loop instead of reaching the switch.
                while (State != EccentricityState.Finished
                       && AsyncRequest != AsyncRequest.Reset
                       && AsyncRequest != AsyncRequest.Repeat)
                {
                    await RunStateMachine(cancellationToken);
                    // The delay sets the polling rate of about five weight reads per second and
                    // also observes cancellation between steps.
                    await Task.Delay(200, cancellationToken);
                }

                if (State == EccentricityState.Finished)
                {
                    // Only a Finished state signals completion; Reset and Repeat return to
                    // settings confirmation without completing.
                    RaiseCompleted();
                }
                else
                {
                    if (AsyncRequest == AsyncRequest.Reset)
                    {
                        // Reset discards the measurements and also restores default settings.
                        ResetInternal();
                    }
                    else if (AsyncRequest == AsyncRequest.Repeat)
                    {
                        // Repeat first records the test as it stands, then clears only issues,
                        // measurements, result and error, keeping the current settings for the
                        // next run.
                        await CreateRecord(cancellationToken);
                        PendingIssueProvider.ClearIssues();
                        _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
                        Result = ExecutorResult.NotAvailable;
                        ErrorState = ErrorState.NoError;
                    }
                    State = EccentricityState.AwaitingSettingsConfirmation;
                }
            }
            catch (Exception e)
            {
                // Any exception, including cancellation, cancels the result and rewinds to
                // settings confirmation before it is rethrown to the caller.
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = EccentricityState.AwaitingSettingsConfirmation;
                // Plain cancellation is not reported as a busy instrument; every other failure is.
                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }

        /// <summary>
        /// The new measurement's position number is the finished count plus one, so positions run 1
        /// to 6, matching the labels used in CreateRecord.
        /// </summary>
        private void PrepareNewMeasurement()
        {
            _testResult.SetNewMeasurement(_settings.TestWeight, _testResult.NumberOfTestMeasurementsFinished + 1);
        }

        /// <summary>
        /// Maps the finished count to the next loading position: 0 center reference, 1 left, 2
        /// rear, 3 right, 4 front, 5 center; any higher count stays at center.
        /// </summary>
        private EccentricityState GetNextLoadState()
        {
            switch (_testResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingLoadCenterReference;
                case 1:
                    return EccentricityState.AwaitingLoadLeft;
                case 2:
                    return EccentricityState.AwaitingLoadRear;
                case 3:
                    return EccentricityState.AwaitingLoadRight;
                case 4:
                    return EccentricityState.AwaitingLoadFront;
                case 5:
                    return EccentricityState.AwaitingLoadCenter;
                default:
                    return EccentricityState.AwaitingLoadCenter;
            }
        }

        /// <summary>
        /// Offset by one from the load mapping because it runs after the count has risen: with 1
        /// finished the operator unloads the center reference, with 6 the final center load; 0
        /// falls to the default.
        /// </summary>
        private EccentricityState GetNextUnloadState()
        {
            switch (_testResult.NumberOfTestMeasurementsFinished)
            {
                case 1:
                    return EccentricityState.AwaitingUnloadCenterReference;
                case 2:
                    return EccentricityState.AwaitingUnloadLeft;
                case 3:
                    return EccentricityState.AwaitingUnloadRear;
                case 4:
                    return EccentricityState.AwaitingUnloadRight;
                case 5:
                    return EccentricityState.AwaitingUnloadFront;
                case 6:
                    return EccentricityState.AwaitingUnloadCenter;
                default:
                    return EccentricityState.AwaitingUnloadCenter;
            }
        }

        /// <summary>
        /// Same count-to-position mapping as GetNextLoadState, selecting the state that waits for
        /// the operator's take-weight request.
        /// </summary>
        private EccentricityState GetNextAwaitWeightTakeOverState()
        {
            switch (_testResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenterReference;
                case 1:
                    return EccentricityState.AwaitingWeightTakeoverRequestLeft;
                case 2:
                    return EccentricityState.AwaitingWeightTakeoverRequestRear;
                case 3:
                    return EccentricityState.AwaitingWeightTakeoverRequestRight;
                case 4:
                    return EccentricityState.AwaitingWeightTakeoverRequestFront;
                case 5:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                default:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenter;
            }
        }

        /// <summary>
        /// Same count-to-position mapping, selecting the state that waits for a stable reading
        /// after the take-weight request found an unstable one.
        /// </summary>
        private EccentricityState GetNextAwaitingLoadStability()
        {
            switch (_testResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingLoadStabilityCenterReference;
                case 1:
                    return EccentricityState.AwaitingLoadStabilityLeft;
                case 2:
                    return EccentricityState.AwaitingLoadStabilityRear;
                case 3:
                    return EccentricityState.AwaitingLoadStabilityRight;
                case 4:
                    return EccentricityState.AwaitingLoadStabilityFront;
                case 5:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                default:
                    return EccentricityState.AwaitingLoadStabilityCenter;
            }
        }

        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is read and cleared at once so each request is acted on in at most one
            // step.
            var asyncRequest = AsyncRequest;
            AsyncRequest = AsyncRequest.None;

            // Undo picks the state from the count left after removing the last sample: a count of
            // 0 waits for the center reference weight to be removed first, while a count of 2
            // gives AwaitingUnloadLeft, which then leads to loading rear again.
            if (asyncRequest == AsyncRequest.Undo && _testResult.TestMeasurements.Any())
            {
                _testResult.UndoAddWeightSample();
                State = _testResult.NumberOfTestMeasurementsFinished == 0
                    ? EccentricityState.AwaitingLoadCenterReferenceUndo
                    : GetNextUnloadState();
            }

            // One sample per step; it feeds both the validity checks and any measurement taken
            // below.
            var weight = await WeightProvider.GetCurrentWeight(cancellationToken);

            var weightOnTestPositionCenter = false;
            // Once the test is ready to finish, readings no longer change the error state or the
            // position check.
            if (State != EccentricityState.ReadyToFinish)
            {
                // A unit mismatch blocks the position check for this step, so load states do not
                // advance and takeover or stability states fall back to loading; a supported unit
                // is adopted into the settings.
                if (weight.DisplayUnit != Unit.None && weight.DisplayUnit != _settings.MeasurementUnit
                    && State != EccentricityState.SwitchingMode
                    && State != EccentricityState.AwaitingApprovedModeSwitch)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                    if (weight.DisplayUnit.IsSupported())
                    {
                        _settings.SetMeasurementUnit(weight.DisplayUnit);
                    }
                }
                else if ((weight.Reading != null && weight.LoadRange == LoadRange.Normal)
                         || State == EccentricityState.SwitchingMode
                         || State == EccentricityState.AwaitingApprovedModeSwitch
                         || State == EccentricityState.AwaitingWeightTakeoverRequestCenterReference)
                {
                    ErrorState = ErrorState.NoError;

                    if (weight.Reading != null)
                    {
                        // The tolerance is the test weight in grams times TargetWeightTolerance,
                        // checked around the reference center weight: for example 200 g with 0.05
                        // gives 10 g. The same check serves every position, since a correctly
                        // loaded weight reads close to the reference.
                        weightOnTestPositionCenter = weight.Reading.IsInRange(
                                                         _settings.ReferenceCenterWeight,
                                                         new Weight(_settings.TestWeight.Gram * _settings.TargetWeightTolerance));
                    }
                }
                else
                {
                    ErrorState = ErrorState.NoValidWeight;
                }
            }

            switch (State)
            {
                case EccentricityState.SettingsConfirmed:

                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        // Each confirmation starts from an empty result, and the first pending
                        // measurement is created for position 1.
                        _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
                        if (_testResult.PendingMeasurement == null)
                        {
                            PrepareNewMeasurement();
                        }

                        try
                        {
                            // A unit error left from the idle phase is cleared because the unit is
                            // read again after the mode switch.
                            if (ErrorState == ErrorState.WrongBalanceUnit)
                            {
                                ErrorState = ErrorState.NoError;
                            }
                            // The callback mirrors the mode manager's progress: Ready moves on to
                            // the empty-pan prompt, any other state shows that an approved mode
                            // switch is awaited.
                            await BalanceModeManager.EnsureModeAsync(
                                BalanceMode.Service,
                                state => { State = state == BalanceModeManagerState.Ready ? EccentricityState.AwaitingPanEmptyConfirmation : EccentricityState.AwaitingApprovedModeSwitch; },
                                cancellationToken);
                        }
                        catch (ConnectorException)
                        {
                            // A connection failure ends the test as canceled but still lets the
                            // operator finish and record it.
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.ReadyToFinish;
                            break;
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation goes straight to Finished, so the polling loop ends and
                            // completion is raised without a record.
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.Finished;
                            break;
                        }

                        // Start statuses are captured once the balance is in service mode;
                        // CreateRecord later appends them unchanged.
                        await StartStatusRecord(cancellationToken);

                        // The unit is read again because the mode switch may have changed what the
                        // balance displays.
                        _settings.SetMeasurementUnit(await GetDisplayUnitAsync(cancellationToken));

                        RaisePropertyChanged("ResultTolerance");

                        // Set explicitly as well, since the callback may have left
                        // AwaitingApprovedModeSwitch.
                        State = EccentricityState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                case EccentricityState.AwaitingPanEmptyConfirmation:

                    if (asyncRequest == AsyncRequest.ConfirmEmptyPan)
                    {
                        // The Zeroing state is visible while the balance zeroes; this step blocks
                        // until zeroing ends or fails.
                        State = EccentricityState.Zeroing;
                        try
                        {
                            // Zeroing runs under its own token source, linked to the outer token
                            // by the registration, so either one can cancel it; the registration
                            // is disposed before the source.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }
                            }
                        }
                        catch (ConnectorException)
                        {
                            // Every zeroing failure, including cancellation and timeout, leads to
                            // ReadyToFinish so the outcome can still be recorded; only the Result
                            // differs.
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.ReadyToFinish;
                            break;
                        }
                        catch (OperationCanceledException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.ReadyToFinish;
                            break;
                        }
                        catch (TimeoutException)
                        {
                            Result = ExecutorResult.Timeout;
                            State = EccentricityState.ReadyToFinish;
                            break;
                        }

                        // With no measurement finished this is AwaitingLoadCenterReference.
                        State = GetNextLoadState();
                    }
                    break;

                case EccentricityState.AwaitingLoadCenterReferenceUndo:

                    // After undoing the reference, the weight must leave the pan first so that the
                    // still-loaded weight is not immediately taken again.
                    if (!weightOnTestPositionCenter)
                    {
                        State = EccentricityState.AwaitingLoadCenterReference;
                    }
                    break;

                case EccentricityState.AwaitingLoadCenterReference:
                case EccentricityState.AwaitingLoadLeft:
                case EccentricityState.AwaitingLoadRear:
                case EccentricityState.AwaitingLoadRight:
                case EccentricityState.AwaitingLoadFront:
                case EccentricityState.AwaitingLoadCenter:

                    // A load position waits until the reading is within the tolerance of the
                    // reference, then waits for the operator's take-weight request.
                    if (weightOnTestPositionCenter)
                    {
                        State = GetNextAwaitWeightTakeOverState();
                    }
                    break;

                case EccentricityState.AwaitingWeightTakeoverRequestCenterReference:
                    // The reference takeover does not check the position, because the reference
                    // weight is only set once this reading is stable.
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        State = EccentricityState.AwaitingLoadStabilityCenterReference;
                    }
                    break;

                case EccentricityState.AwaitingWeightTakeoverRequestLeft:
                case EccentricityState.AwaitingWeightTakeoverRequestRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRight:
                case EccentricityState.AwaitingWeightTakeoverRequestFront:
                case EccentricityState.AwaitingWeightTakeoverRequestCenter:

                    // If the weight leaves the tolerance before it is taken, the step returns to
                    // the matching load state instead of taking it.
                    if (!weightOnTestPositionCenter)
                    {
                        State = GetNextLoadState();
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // An unstable reading is not stored; the step moves to a stability state
                        // that takes the weight automatically once stable.
                        if (!weight.IsStable)
                        {
                            State = GetNextAwaitingLoadStability();
                        }
                        else
                        {
                            _testResult.SetPendingMeasurement(weight);

                            // Once the measurement just stored makes the count reach the requested
                            // number, for example 6 of 6, the overall result is set and no unload
                            // is asked for.
                            if (_testResult.NumberOfTestMeasurementsFinished < _settings.NumberOfTestsRequested)
                            {
                                State = GetNextUnloadState();
                                PrepareNewMeasurement();
                            }
                            else
                            {
                                Result = (_testResult.TestResult == TestResult.Passed) ? ExecutorResult.Passed : ExecutorResult.Failed;
                                State = EccentricityState.ReadyToFinish;
                            }
                        }
                    }
                    break;

                case EccentricityState.AwaitingLoadStabilityCenterReference:

                    if (weight.IsStable)
                    {
                        _testResult.SetPendingMeasurement(weight);

                        // The stable reference reading becomes the center weight that every later
                        // position is compared against.
                        _settings.ReferenceCenterWeight = weight.Reading;

                        State = GetNextUnloadState();
                        PrepareNewMeasurement();
                    }
                    break;

                case EccentricityState.AwaitingLoadStabilityLeft:
                case EccentricityState.AwaitingLoadStabilityRear:
                case EccentricityState.AwaitingLoadStabilityRight:
                case EccentricityState.AwaitingLoadStabilityFront:
                case EccentricityState.AwaitingLoadStabilityCenter:

                    // Mirrors the takeover logic without needing a request: the weight is stored
                    // as soon as it is stable and still in tolerance.
                    if (!weightOnTestPositionCenter)
                    {
                        State = GetNextLoadState();
                    }
                    else if (weight.IsStable)
                    {
                        _testResult.SetPendingMeasurement(weight);

                        if (_testResult.NumberOfTestMeasurementsFinished < _settings.NumberOfTestsRequested)
                        {
                            State = GetNextUnloadState();
                            PrepareNewMeasurement();
                        }
                        else
                        {
                            Result = (_testResult.TestResult == TestResult.Passed) ? ExecutorResult.Passed : ExecutorResult.Failed;
                            State = EccentricityState.ReadyToFinish;
                        }
                    }
                    break;

                case EccentricityState.AwaitingUnloadCenterReference:
                case EccentricityState.AwaitingUnloadLeft:
                case EccentricityState.AwaitingUnloadRear:
                case EccentricityState.AwaitingUnloadRight:
                case EccentricityState.AwaitingUnloadFront:
                case EccentricityState.AwaitingUnloadCenter:

                    // Unloading ends when the reading leaves the tolerance of the reference, which
                    // then leads to loading the next position.
                    if (!weightOnTestPositionCenter)
                    {
                        State = GetNextLoadState();
                    }
                    break;

                case EccentricityState.ReadyToFinish:

                    // The record is written only on an explicit Finish request; reaching Finished
                    // ends the polling loop.
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        await CreateRecord(cancellationToken);
                        State = EccentricityState.Finished;
                    }
                    break;
                // These states take no action in a step; mode switching and zeroing advance from
                // other code paths, and the diagonal and timed positions are not used by this
                // sequence.
                case EccentricityState.SwitchingMode:
                case EccentricityState.AwaitingApprovedModeSwitch:
                case EccentricityState.CreatingRecord:
                case EccentricityState.Zeroing:
                case EccentricityState.AwaitingLoadLeftFront:
                case EccentricityState.AwaitingLoadLeftRear:
                case EccentricityState.AwaitingLoadRightRear:
                case EccentricityState.AwaitingLoadRightFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFront:
                case EccentricityState.AwaitingWeightTakeoverRequestCenterTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftFrontTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRearTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRearTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFrontTimed:
                case EccentricityState.AwaitingLoadStabilityLeftFront:
                case EccentricityState.AwaitingLoadStabilityLeftRear:
                case EccentricityState.AwaitingLoadStabilityRightRear:
                case EccentricityState.AwaitingLoadStabilityRightFront:
                case EccentricityState.AwaitingUnloadLeftFront:
                case EccentricityState.AwaitingUnloadLeftRear:
                case EccentricityState.AwaitingUnloadRightRear:
                case EccentricityState.AwaitingUnloadRightFront:
                    break;
            }
        }

        public override void ResetSettingsToDefault()
        {
            _settings.ResetToDefaults();
        }

        protected override void ResetInternal()
        {
            // Clears issues, restores default settings and empties the result so a new run starts
            // from nothing.
            PendingIssueProvider.ClearIssues();

            _settings.ResetToDefaults();

            // Must follow the defaults reset so the result takes the default tolerance and test
            // count.
            _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);

            Result = ExecutorResult.NotAvailable;

            ErrorState = ErrorState.NoError;
        }

        public override async void Reset()
        {
            // Only before a test starts does a reset read the balance unit again; an unsupported
            // unit stops the reset there and skips base.Reset.
            if (State == EccentricityState.AwaitingSettingsConfirmation)
            {
                DisplayUnit = await GetDisplayUnitAsync(CancellationTokenSource.Token);
                if (!DisplayUnit.IsSupported())
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                    return;
                }
                ErrorState = ErrorState.NoError;
                _settings.SetMeasurementUnit(DisplayUnit);
                _settings.ResetToDefaults();
            }
            base.Reset();
        }

        /// <summary>
        /// Undo needs a started test with at least one finished measurement.
        /// </summary>
        public override bool CanUndo()
        {
            if (State == EccentricityState.AwaitingSettingsConfirmation)
            {
                return false;
            }
            if (_testResult.NumberOfTestMeasurementsFinished < 1)
            {
                return false;
            }
            return true;
        }

        public override void TakeWeight()
        {
            // Takeover is only meaningful while waiting for a request; in any other state the call
            // throws instead of queuing a request the state machine would ignore.
            if (State != EccentricityState.AwaitingWeightTakeoverRequestCenterReference
                && State != EccentricityState.AwaitingWeightTakeoverRequestLeft
                && State != EccentricityState.AwaitingWeightTakeoverRequestRear
                && State != EccentricityState.AwaitingWeightTakeoverRequestRight
                && State != EccentricityState.AwaitingWeightTakeoverRequestFront
                && State != EccentricityState.AwaitingWeightTakeoverRequestCenter
                && State != EccentricityState.AwaitingEmptyTakeoverRequest)
            {
                throw new InvalidOperationException();
            }

            // Only queues the request; the next polling step reads it, checks stability and stores
            // the weight.
            AsyncRequest = AsyncRequest.TakeWeight;
        }

        private async Task StartStatusRecord(CancellationToken cancellationToken)
        {
            BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
            AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);
        }

        /// <summary>
        /// Builds the record from the start statuses captured at confirmation, fresh end statuses,
        /// the settings, one row per measurement and the overall outcome, then finishes it.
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
            result.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
            result.AppendParameter(new Parameter { Key = "Balance:TestWeightTitle", Value = FormatWeight(_settings.TestWeight) });
            result.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });

            result.AppendTitle(new Title { Key = "Balance:Measurement" });
            result.AppendTableHeader(new TableHeader3 { Keys = new[] { "Balance:Nr", "Balance:Weight", "Balance:Deviation", "Balance:Position", "Balance:Timestamp" } });

            foreach (var testMeasurement in _testResult.TestMeasurements)
            {
                // Position numbers 1 and 6 both label the center; any number outside 1 to 6 leaves
                // the position cell empty.
                var position = "Balance:";
                switch (testMeasurement.Position)
                {
                    case 1:
                    case 6:
                        position += "Center";
                        break;
                    case 2:
                        position += "Left";
                        break;
                    case 3:
                        position += "Back";
                        break;
                    case 4:
                        position += "Right";
                        break;
                    case 5:
                        position += "Front";
                        break;
                    default:
                        position = string.Empty;
                        break;
                }

                // A missing timestamp is written as the not-available key instead of text.
                var time = "Balance:NA";
                if (testMeasurement.Timestamp != null)
                {
                    time = testMeasurement.Timestamp.ToString();
                }

                result.AppendTableRow(new TableRow3 { Values = new[] { testMeasurement.Position.ToString(), FormatWeight(testMeasurement.MeasurementWeight), FormatWeight(testMeasurement.Deviation), position, time } });
            }

            result.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            result.AppendParameter(new Parameter { Key = "Balance:Deviation", Value = FormatWeight(_testResult.EccentricityDeviationAbs) });
            result.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });
            // A zeroing timeout overrides the measured outcome; otherwise the result object's
            // verdict is recorded.
            result.AppendParameter(new TranslatableParameter { Key = "Base:Results", Value = EnumToTranslatableKey.GetKey((Result == ExecutorResult.Timeout) ? TestResult.Timeout : _testResult.TestResult) });

            RecordService.AppendPart(result);
            RecordService.FinishRecord();
        }

        /// <summary>
        /// Asks the balance for its display unit and falls back to the unit of a current weight
        /// sample if that fails; the original exception is rethrown only when the sample reports no
        /// available load range.
        /// </summary>
        protected virtual async Task<Unit> GetDisplayUnitAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await Balance.GetDisplayUnitAsync(CancellationTokenSource.Token);
            }
            catch
            {
                var weightSample = await WeightProvider.GetCurrentWeight(cancellationToken);
                if (weightSample.LoadRange == LoadRange.IsNotAvailable)
                {
                    throw;
                }
                return weightSample.DisplayUnit;
            }
        }

        public void Proceed()
        {
            // Completion is raised here only when initialization has marked the instrument as not
            // ready; in every other state the call does nothing.
            if (State == EccentricityState.InstrumentNotReady)
            {
                RaiseCompleted();
            }
        }
    }
}
