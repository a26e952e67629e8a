/*
 * Runs an eccentricity test on a connected balance as a polled state machine. OnInitializeAsync
 * loads the specification and display unit, resets the settings and result, and leaves the
 * activity waiting for settings confirmation. RunAsync then calls RunStateMachine every 200 ms
 * until the state is Finished or a Reset or Repeat request arrives. Each pass takes the pending
 * AsyncRequest, reads a weight sample, updates ErrorState, and moves through load, takeover,
 * stability and unload states for each position, chosen by the count of finished measurements. On
 * Finish or Repeat, CreateRecord writes the start and end status, the settings and the measurement
 * table to the record service.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment
{
    /// <summary>
    /// The settings and result objects are created once per instance, and this code only resets
    /// them, never replaces them, so the PropertyChanged subscription made in the constructor stays
    /// attached to the live settings.
    /// </summary>
    public class EccentricityAdjustmentBaseActivity : EccentricityBaseActivity
    {
        private readonly ICore _core;
        /// <summary>
        /// Used only during initialization, to publish a ConnectionRequiredEvent when reading the
        /// display unit fails with a ConnectorException.
        /// </summary>
        private IEventNotifier _eventNotifier;

        public override string Name => Text.EccentricityAdjustmentTitle;

        public override IEccentricityBaseResult EccentricityResult {
            get { return _testResult; }
        }

        public override IEccentricityBaseSettings Settings {
            get { return _settings; }
        }

        protected ICore Core {
            get { return _core; }
        }

        /// <summary>
        /// Reads the tolerance through Settings, so it has no change notification of its own; it is
        /// raised by hand after initialization and again after the settings are confirmed.
        /// </summary>
        public Weight ResultTolerance
        {
            get { return Settings.Tolerance; }
        }
        protected EccentricityAdjustmentBaseSettings _settings = new EccentricityAdjustmentBaseSettings();
        private readonly EccentricityAdjustmentBaseResult _testResult = new EccentricityAdjustmentBaseResult();
        /// <summary>
        /// Assigned only in Reset; the settings handler raises a change notification under this
        /// name whenever the settings' MeasurementUnit changes.
        /// </summary>
        public Unit DisplayUnit = Unit.None;

        public EccentricityAdjustmentBaseActivity(IRecordService recordService,
            IBalance balance,
            IBalanceModeManager balanceModeManager,
            IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider,
            ICore core,
            IEventNotifier eventNotifier)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            // Both extra dependencies are required; a null throws before any settings subscription
            // is made.
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }
            _core = core;

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }
            _eventNotifier = eventNotifier;

            _settings.PropertyChanged += _settings_PropertyChanged;
        }

        /// <summary>
        /// Forwards only MeasurementUnit changes, re-raised as DisplayUnit, and ignores every other
        /// settings property.
        /// </summary>
        private void _settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_settings.MeasurementUnit))
            {
                RaisePropertyChanged(nameof(DisplayUnit));
            }
        }

        /// <summary>
        /// Fails at once without a connected core. The specification is stored before the unit, and
        /// both before the defaults are reset, so the result reset reads Tolerance and
        /// NumberOfTestsRequested only after all three steps.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // Drops any request left over from an earlier run so that the first state machine pass
            // cannot act on it.
            AsyncRequest = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();

            try
            {
                _settings.Specification = await TestSpecificationProvider.GetEccentricitySpecification(cancellationToken);
            }
            catch (UnsupportedUnitException e)
            {
                // An unsupported unit in the specification becomes an InvalidOperationException
                // carrying a localized message, with the original exception kept as the inner one.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            try
            {
                var unit = await GetDisplayUnitAsync(cancellationToken);
                // An unsupported balance unit is flagged as WrongBalanceUnit, and the settings
                // fall back to grams so they always hold a supported unit.
                if (!UnitMethods.IsSupported(unit))
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                    unit = Unit.Gram;
                }
                _settings.SetMeasurementUnit(unit);
            }
            catch (ConnectorException)
            {
                // A connector failure is not rethrown: the event is published and initialization
                // goes on with the unit left as it was. Any other failure is wrapped with the
                // instrument-busy text and rethrown.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception ex)
            {
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }



            RaisePropertyChanged(nameof(ResultTolerance));

            _settings.ResetToDefaults();

            // Sizes the result for the requested number of measurements and the tolerance that
            // were just reset.
            _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);

            State = EccentricityState.AwaitingSettingsConfirmation;

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Only moves back to the waiting state; settings and measurements are kept until an
        /// explicit reset.
        /// </summary>
        protected override void OnDeactivate()
        {
            State = EccentricityState.AwaitingSettingsConfirmation;
        }

        /// <summary>
        /// Modified settings always count as unsaved. In the waiting and finished states nothing
        /// else counts, and in every other state at least one finished measurement does.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (_settings.HasModifications)
                {
                    return true;
                }

                if (State == EccentricityState.AwaitingSettingsConfirmation
                    || State == EccentricityState.AwaitingApprovedModeSwitch
                    || State == EccentricityState.AwaitingPanEmptyConfirmation
                    || State == EccentricityState.Finished)
                {
                    return false;
                }
                if (_testResult.NumberOfTestMeasurementsFinished > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reset and Repeat are seen by the loop condition before RunStateMachine can consume them,
        /// because requests arrive while the previous pass or the delay is being awaited.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = EccentricityState.SettingsConfirmed;

            try
            {
                while (State != EccentricityState.Finished
                    && AsyncRequest != AsyncRequest.Reset
                    && AsyncRequest != AsyncRequest.Repeat)
                {
                    await RunStateMachine(cancellationToken);

                    // Sets the polling rate to one pass every 200 ms. Cancellation during the
                    // delay throws OperationCanceledException, which the catch below handles.
                    await Task.Delay(200, cancellationToken);
                }

                if (State == EccentricityState.Finished)
                {
                    RaiseCompleted();
                    return;
                }

                if (AsyncRequest == AsyncRequest.Reset)
                {
                    // A reset also puts the settings back to their defaults through ResetInternal.
                    ResetInternal();
                }
                else if (AsyncRequest == AsyncRequest.Repeat)
                {
                    // A repeat saves a record of the run that ended and clears the measurements,
                    // but keeps the current settings for the next run.
                    await CreateRecord(cancellationToken);

                    PendingIssueProvider.ClearIssues();
                    _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
                    Result = ExecutorResult.NotAvailable;
                    ErrorState = ErrorState.NoError;
                }
                State = EccentricityState.AwaitingSettingsConfirmation;
            }
            catch (Exception e)
            {
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = EccentricityState.AwaitingSettingsConfirmation;
                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }

        /// <summary>
        /// The new measurement's position is the finished count plus one, so positions run 1 to 6,
        /// matching the position names in CreateRecord.
        /// </summary>
        private void PrepareNewMeasurement()
        {
            _testResult.SetNewMeasurement(_settings.TestWeight, _testResult.NumberOfTestMeasurementsFinished + 1);
        }

        /// <summary>
        /// Maps the finished count to the position to load next; for example, 2 finished gives
        /// AwaitingLoadRear. Any count above 5 falls back to Center.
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
        /// Indexed one higher than the load lookup because it is used after a sample has been
        /// stored; for example, the reference sample makes the count 1, which gives
        /// AwaitingUnloadCenterReference.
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
        /// Uses the same count-to-position mapping as GetNextLoadState.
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
        /// Uses the same count-to-position mapping as GetNextLoadState.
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


        /// <summary>
        /// Every sample read by the state machine goes through this virtual method, so a derived
        /// class can change where samples come from.
        /// </summary>
        protected virtual async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }

        /// <summary>
        /// Each pass consumes at most one request, applies an undo, reads a sample, updates
        /// ErrorState and the in-range flag, and then takes at most one transition for the current
        /// state.
        /// </summary>
        protected override async Task RunStateMachine([NotNull] CancellationToken cancellationToken)
        {
            // The request is read and cleared together, so it is acted on by one pass at most; a
            // request the current state does not handle is dropped.
            var asyncRequest = AsyncRequest;
            AsyncRequest = AsyncRequest.None;

            // The state is chosen from the finished count as it stands after the undo. For
            // example, if the count drops from 3 to 2, the state becomes AwaitingUnloadLeft; once
            // the pan is cleared, the load state for count 2, AwaitingLoadRear, measures the
            // removed position again.
            if (asyncRequest == AsyncRequest.Undo && _testResult.TestMeasurements.Any())
            {
                _testResult.UndoAddWeightSample();
                State = _testResult.NumberOfTestMeasurementsFinished == 0
                    ? EccentricityState.AwaitingLoadCenterReferenceUndo
                    : GetNextUnloadState();
            }

            var weightSample = await GetCurrentWeight(cancellationToken);
            var isInRangeWeight = false;

            // ErrorState is left as it is once the run is ready to finish.
            if (State != EccentricityState.ReadyToFinish)
            {
                // The unit check is skipped while the mode is switching. On a mismatch the
                // balance's unit is adopted if it is supported, and isInRangeWeight stays false
                // for this pass.
                if (weightSample.DisplayUnit != Unit.None
                         && weightSample.DisplayUnit != _settings.MeasurementUnit
                         && State != EccentricityState.SwitchingMode
                         && State != EccentricityState.AwaitingApprovedModeSwitch)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                    if (UnitMethods.IsSupported(weightSample.DisplayUnit))
                    {
                        _settings.SetMeasurementUnit(weightSample.DisplayUnit);
                    }

                }
                else if ((weightSample.Reading != null && weightSample.LoadRange == LoadRange.Normal)
                          || State == EccentricityState.SwitchingMode
                          || State == EccentricityState.AwaitingApprovedModeSwitch
                          || State == EccentricityState.AwaitingWeightTakeoverRequestCenterReference)
                {
                    // This branch is also taken during mode switching and while waiting for the
                    // reference takeover, even without a normal-range reading, so those states do
                    // not report NoValidWeight.
                    ErrorState = ErrorState.NoError;
                    if (weightSample.Reading != null)
                    {
                        // The window is centred on the stored reference weight, with a width of
                        // TestWeight in grams times TargetWeightTolerance; for example, 200 g and
                        // 0.05 give 10 g.
                        isInRangeWeight = weightSample.Reading.IsInRange(_settings.ReferenceCenterWeight, new Weight(_settings.TestWeight.Gram * _settings.TargetWeightTolerance));
                    }
                }
                else
                {
                    ErrorState = ErrorState.NoValidWeight;
                }
            }

            switch (State)
            {

                // After the settings are confirmed: the result is reset, position 1 is prepared, a
                // stale unit error is cleared and the balance is put into service mode. A
                // connector failure leads to ReadyToFinish, where a record can still be written;
                // cancellation ends the run without one.
                case EccentricityState.SettingsConfirmed:
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
                        if (_testResult.PendingMeasurement == null)
                        {
                            PrepareNewMeasurement();
                        }

                        try
                        {
                            if (ErrorState == ErrorState.WrongBalanceUnit)
                            {
                                ErrorState = ErrorState.NoError;
                            }
                            await EnsureModeAsync(cancellationToken);
                        }
                        catch (ConnectorException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.ReadyToFinish;
                            break;
                        }
                        catch (OperationCanceledException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.Finished;
                            break;
                        }

                        // The start status is captured after the mode switch, and CreateRecord
                        // later appends it ahead of the end status.
                        await StartStatusRecord(cancellationToken);

                        // The unit is read again because the mode switch may have changed it, and
                        // the tolerance shown depends on it.
                        _settings.SetMeasurementUnit(await GetDisplayUnitAsync(cancellationToken));
                        RaisePropertyChanged(nameof(ResultTolerance));

                        State = EccentricityState.AwaitingPanEmptyConfirmation;
                    }
                    break;
                // Zeroing runs under its own token source, which is linked to the outer token so
                // that either one can cancel it. Each failure goes to ReadyToFinish; success moves
                // to the load state for count 0, the center reference.
                case EccentricityState.AwaitingPanEmptyConfirmation:
                    if (asyncRequest == AsyncRequest.ConfirmEmptyPan)
                    {
                        State = EccentricityState.Zeroing;
                        try
                        {
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                            {
                                await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                            }
                        }
                        catch (ConnectorException)
                        {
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
                        State = GetNextLoadState();
                    }
                    break;
                // Reached when undo leaves no measurements: it waits until the in-range weight is
                // off the pan before asking for the reference load again.
                case EccentricityState.AwaitingLoadCenterReferenceUndo:
                    if (!isInRangeWeight)
                    {
                        State = EccentricityState.AwaitingLoadCenterReference;
                    }
                    break;
                // A load state advances only once the sample lies inside the window around the
                // reference.
                case EccentricityState.AwaitingLoadCenterReference:
                case EccentricityState.AwaitingLoadLeft:
                case EccentricityState.AwaitingLoadRear:
                case EccentricityState.AwaitingLoadRight:
                case EccentricityState.AwaitingLoadFront:
                case EccentricityState.AwaitingLoadCenter:
                    if (isInRangeWeight)
                    {
                        State = GetNextAwaitWeightTakeOverState();
                    }
                    break;
                // The reference takeover has no in-range check, because there is no reference
                // weight yet to check against.
                case EccentricityState.AwaitingWeightTakeoverRequestCenterReference:
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        State = EccentricityState.AwaitingLoadStabilityCenterReference;
                    }
                    break;
                // Removing the weight returns to the load state. On TakeWeight, an unstable sample
                // waits in the stability state, and a stable one is stored at once.
                case EccentricityState.AwaitingWeightTakeoverRequestLeft:
                case EccentricityState.AwaitingWeightTakeoverRequestRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRight:
                case EccentricityState.AwaitingWeightTakeoverRequestFront:
                case EccentricityState.AwaitingWeightTakeoverRequestCenter:
                    if (!isInRangeWeight)
                    {
                        State = GetNextLoadState();
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        if (!weightSample.IsStable)
                        {
                            State = GetNextAwaitingLoadStability();
                        }
                        else
                        {
                            _testResult.SetPendingMeasurement(weightSample);
                            // Uses the count read after the sample is stored. With 6 requested,
                            // the sixth sample makes the count 6, which is not below 6, so the
                            // result is set instead of asking for an unload.
                            if (_testResult.NumberOfTestMeasurementsFinished < _settings.NumberOfTestsRequested)
                            {
                                State = GetNextUnloadState();
                                PrepareNewMeasurement();
                            }
                            else
                            {
                                Result = _testResult.TestResult == TestResult.Passed
                                    ? ExecutorResult.Passed
                                    : ExecutorResult.Failed;
                                State = EccentricityState.ReadyToFinish;
                            }
                        }
                    }
                    break;
                // The stable reference sample becomes ReferenceCenterWeight, the centre of the
                // in-range window for every later position.
                case EccentricityState.AwaitingLoadStabilityCenterReference:
                    if (weightSample.IsStable)
                    {
                        _testResult.SetPendingMeasurement(weightSample);
                        _settings.ReferenceCenterWeight = weightSample.Reading;
                        State = GetNextUnloadState();
                        PrepareNewMeasurement();
                    }
                    break;
                case EccentricityState.AwaitingLoadStabilityLeft:
                case EccentricityState.AwaitingLoadStabilityRear:
                case EccentricityState.AwaitingLoadStabilityRight:
                case EccentricityState.AwaitingLoadStabilityFront:
                case EccentricityState.AwaitingLoadStabilityCenter:
                    // Mirrors the takeover states: losing the in-range weight returns to loading,
                    // and a stable sample is stored.
                    if (!isInRangeWeight)
                    {
                        State = GetNextLoadState();
                    }
                    else if (weightSample.IsStable)
                    {
                        _testResult.SetPendingMeasurement(weightSample);
                        if (_testResult.NumberOfTestMeasurementsFinished < _settings.NumberOfTestsRequested)
                        {
                            State = GetNextUnloadState();
                            PrepareNewMeasurement();
                        }
                        else
                        {
                            Result = _testResult.TestResult == TestResult.Passed
                                    ? ExecutorResult.Passed
                                    : ExecutorResult.Failed;
                            State = EccentricityState.ReadyToFinish;
                        }
                    }
                    break;
                // Waits until the weight is taken off, then asks for the next position's load.
                case EccentricityState.AwaitingUnloadCenterReference:
                case EccentricityState.AwaitingUnloadLeft:
                case EccentricityState.AwaitingUnloadRear:
                case EccentricityState.AwaitingUnloadRight:
                case EccentricityState.AwaitingUnloadFront:
                case EccentricityState.AwaitingUnloadCenter:
                    if (!isInRangeWeight)
                    {
                        State = GetNextLoadState();
                    }
                    break;
                // A record is written only when Finish is requested, after which the loop in
                // RunAsync ends.
                case EccentricityState.ReadyToFinish:
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        await CreateRecord(cancellationToken);
                        State = EccentricityState.Finished;
                    }
                    break;
            }
        }

        /// <summary>
        /// Requests service mode. The callback maps the manager state Adjust to SwitchingMode and
        /// every other state to AwaitingApprovedModeSwitch; both states suppress the unit-mismatch
        /// check.
        /// </summary>
        public virtual async Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            await BalanceModeManager.EnsureModeAsync(BalanceMode.Service,
                state =>
                {
                    State = state == BalanceModeManagerState.Adjust
                            ? EccentricityState.SwitchingMode
                            : EccentricityState.AwaitingApprovedModeSwitch;
                }, cancellationToken);
        }

        public override void ResetSettingsToDefault()
        {
            _settings.ResetToDefaults();
        }

        /// <summary>
        /// Unlike the repeat path in RunAsync, this also resets the settings.
        /// </summary>
        protected override void ResetInternal()
        {
            PendingIssueProvider.ClearIssues();
            _settings.ResetToDefaults();
            _testResult.Reset(_settings.Tolerance, _settings.NumberOfTestsRequested);
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
        }

        /// <summary>
        /// Only in the waiting state is the unit read again. An unsupported unit flags
        /// WrongBalanceUnit and returns without calling base.Reset.
        /// </summary>
        public override async void Reset()
        {
            if (State == EccentricityState.AwaitingSettingsConfirmation)
            {
                DisplayUnit = await GetDisplayUnitAsync(CancellationTokenSource.Token);
                if (!UnitMethods.IsSupported(DisplayUnit))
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
        /// Undo needs a started run with at least one finished measurement.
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

        /// <summary>
        /// Only the takeover states accept this; any other state throws. The request itself is
        /// handled on the next state machine pass.
        /// </summary>
        public override void TakeWeight()
        {
            if( State != EccentricityState.AwaitingWeightTakeoverRequestCenterReference
             && State != EccentricityState.AwaitingWeightTakeoverRequestLeft
             && State != EccentricityState.AwaitingWeightTakeoverRequestRear
             && State != EccentricityState.AwaitingWeightTakeoverRequestRight
             && State != EccentricityState.AwaitingWeightTakeoverRequestFront
             && State != EccentricityState.AwaitingWeightTakeoverRequestCenter
             && State != EccentricityState.AwaitingEmptyTakeoverRequest)
            {
                throw new InvalidOperationException();
            }
            AsyncRequest = AsyncRequest.TakeWeight;
        }

        /// <summary>
        /// Both start statuses are kept in base properties until CreateRecord appends them.
        /// </summary>
        private async Task StartStatusRecord(CancellationToken cancellationToken)
        {
            BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
            AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);
        }

        /// <summary>
        /// Writes the start statuses captured at settings confirmation, reads the end statuses now,
        /// then appends a formatted part with the settings, one table row per measurement and the
        /// overall deviation against the tolerance.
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
            result.AppendTableHeader(new TableHeader3 { Keys = new [] { "Balance:Nr", "Balance:Weight", "Balance:Deviation", "Balance:Position", "Balance:Timestamp" } });
            foreach (var measurement in _testResult.TestMeasurements)
            {
                string position;
                // Positions 1 and 6 both name the center, because the sequence begins and ends
                // there; unknown positions get an empty name.
                switch (measurement.Position)
                {
                    case 1:
                    case 6:
                        position = Text.Center;
                        break;
                    case 2:
                        position = Text.Left;
                        break;
                    case 3:
                        position = Text.Back;
                        break;
                    case 4:
                        position = Text.Right;
                        break;
                    case 5:
                        position = Text.Front;
                        break;
                    default:
                        position = string.Empty;
                        break;
                }

                // Measurements without a timestamp show the localized not-available text.
                var timeStamp = Text.NA;
                if ( measurement.Timestamp.HasValue )
                {
                    timeStamp = measurement.Timestamp.ToString();
                }

                result.AppendTableRow(new TableRow3 { Values = new[] { $"{measurement.Position}", FormatWeight(measurement.MeasurementWeight), FormatWeight(measurement.Deviation), position, timeStamp } });
            }

            result.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            result.AppendParameter(new Parameter { Key = "Balance:Deviation", Value = FormatWeight(_testResult.EccentricityDeviationAbs) });
            result.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(_settings.Tolerance) });

            RecordService.AppendPart(result);
            RecordService.FinishRecord();
        }

        /// <summary>
        /// Asks the balance using the activity's own token source. On any failure it falls back to
        /// the unit of the current weight sample, read with the token that was passed in.
        /// </summary>
        protected async Task<Unit> GetDisplayUnitAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await Balance.GetDisplayUnitAsync(CancellationTokenSource.Token);
            }
            catch
            {
                return (await WeightProvider.GetCurrentWeight(cancellationToken)).DisplayUnit;
            }
        }
    }
}
