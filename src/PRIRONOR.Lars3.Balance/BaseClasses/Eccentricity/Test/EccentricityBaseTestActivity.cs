/*
 * Runs an eccentricity test as a polled state machine. RunAsync calls RunStateMachine in a loop,
 * pausing 200 ms after each pass, until the state reaches Finished or a Reset or Repeat request is
 * pending. Each pass takes and clears the pending AsyncRequest, reads the current weight sample,
 * sets the error state and decides whether the load lies in the window around the stored center
 * reference weight. It then moves State on, picking load, takeover, stability and unload states
 * from the number of finished measurements. Initialization needs a connected core, loads the
 * specification and resets settings and results. CreateRecord writes the start and end statuses
 * and a table of the measurements to the record service.
 */
namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test
{
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Balance.Record;
    using PRIRONOR.Lars3.Balance.Specification;
    using PRIRONOR.Lars3.Balance.Weighing;
    using PRIRONOR.Lars3.Connector;
    using PRIRONOR.Lars3.Localization;
    using PRIRONOR.Lars3.Record;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;




    public class EccentricityBaseTestActivity : EccentricityBaseActivity
    {
        #region Properties
        /// <summary>
        /// Used only to check the connection state when the activity initializes.
        /// </summary>
        private readonly ICore _core;

        public override string Name { get { return Text.ExternalEccentricityTestTitle; } }

        /// <summary>
        /// Gets the result.
        /// </summary>
        public override IEccentricityBaseResult EccentricityResult
        {
            // Creates the result the first time it is read and keeps it in BaseResult, so the cast
            // in EccentricityTestResult finds an EccentricityTestResult while BaseResult is still
            // unset.
            get { return BaseResult ?? (BaseResult = new EccentricityTestResult()); }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public override IEccentricityBaseSettings Settings
        {
            // Creates the settings the first time they are read and keeps them in BaseSettings,
            // for the cast in EccentricityBaseSettings.
            get { return BaseSettings ?? (BaseSettings = new EccentricityBaseSettings()); }
        }

        /// <summary>
        /// Eccentricity Test results.
        /// </summary>
        public EccentricityTestResult EccentricityTestResult
        {
            // A direct cast, so it throws InvalidCastException if BaseResult holds some other
            // IEccentricityBaseResult.
            get { return (EccentricityTestResult)EccentricityResult; }
        }

        /// <summary>
        /// Eccentricity settings.
        /// </summary>
        public EccentricityBaseSettings EccentricityBaseSettings
        {
            get { return (EccentricityBaseSettings)Settings; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="EccentricityBaseTestActivity"/> class.
        /// </summary>
        /// <param name="recordService">The record service used to create a record.</param>
        /// <param name="balance">The balance.</param>
        /// <param name="core">The core.</param>
        /// <param name="balanceModeManager">The balance mode manager.</param>
        /// <param name="weightProvider">The weight provider.</param>
        /// <param name="testSpecificationProvider">The eccentricity specification provider.</param>
        public EccentricityBaseTestActivity(IRecordService recordService, IBalance balance, ICore core,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            // The core is required because OnInitializeAsync reads its state before doing anything
            // else.
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }
            _core = core;
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes the specification and settings.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Stops initialization before any state is changed when the core is not connected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            // Clears a request left from an earlier run, so the first RunStateMachine pass does
            // not act on it.
            AsyncRequest = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();
            try
            {
                // Only UnsupportedUnitException is wrapped, with a localized message. Any other
                // failure from loading the specification propagates unchanged and skips the reset
                // below.
                await OnInitializeSpecificationAsync(cancellationToken);
            }
            catch (UnsupportedUnitException ex)
            {
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, ex);
            }
            // Runs after the new specification is assigned, so settings and results are reset with
            // it in place.
            OnInitializeReset(cancellationToken);
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Initializes the specification.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        protected virtual async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            EccentricityBaseSettings.Specification = await TestSpecificationProvider.GetEccentricitySpecification(cancellationToken);
        }

        /// <summary>
        /// If reset on initialize is necessary.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected virtual void OnInitializeReset(CancellationToken cancellationToken)
        {
            EccentricityBaseSettings.ResetToDefaults();
            // Reads the tolerance and requested count only after ResetToDefaults, so the result is
            // sized from the default settings.
            EccentricityTestResult.Reset(Settings.Tolerance, Settings.NumberOfTestsRequested);
        }

        #endregion Initialization

        #region Methods
        protected override void OnDeactivate()
        {
            // Leaving the activity drops it back to the idle state that RunAsync starts from.
            State = EccentricityState.AwaitingSettingsConfirmation;
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Changed settings count as unsaved even when no measurement exists yet.
                if (Settings.HasModifications)
                {
                    return true;
                }

                // With no measurements at all there is nothing to lose, so this case returns
                // false.
                if (!EccentricityTestResult.TestMeasurements.Any())
                {
                    return false;
                }

                // Only the first measurement is checked: once it holds a weighing, the test has
                // recorded data.
                return EccentricityTestResult.TestMeasurements.First().TestWeightWeighing != null;
            }
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = EccentricityState.SettingsConfirmed;
            /* EccentricityState.AwaitingSettingsConfirmation is only an idle state
             * so we immediately jump to the first state
             * which asks the user to confirm the settings etc.
             */

            try
            {
                // We run the state machine until it is finished.
                // RunStateMachine will handle the AsyncRequests of the state machine, so we only have to clear any pending async request.
                while (State != EccentricityState.Finished && AsyncRequest != AsyncRequest.Reset && AsyncRequest != AsyncRequest.Repeat)
                {
                    // Each pass handles one request and one weight reading. The loop condition is
                    // checked after the delay, so a Reset or Repeat set during the pass or the
                    // delay ends the loop before the next pass can clear it.
                    await RunStateMachine(cancellationToken);

                    // Now we wait a little bit to save resources
                    await Task.Delay(200, cancellationToken);
                }

                // At this point we either finished the state machine or user requested reset/repeat
                if (State == EccentricityState.Finished)
                {
                    // Reached only through the Finished state, which is set after the record has
                    // been created.
                    RaiseCompleted();
                }
                else
                {
                    if (AsyncRequest == AsyncRequest.Reset)
                    {
                        // Reset also discards the settings. Repeat keeps them but writes a record
                        // of the results so far, and both then clear the results.
                        ResetSettingsToDefault();
                    }
                    else if (AsyncRequest == AsyncRequest.Repeat)
                    {
                        await CreateRecord(cancellationToken);
                    }
                    // Runs for both Reset and Repeat, so the next run starts with empty results
                    // and no error.
                    ResetTestResultToDefault();

                    State = EccentricityState.AwaitingSettingsConfirmation;
                }
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, marks the run canceled and resets settings
                // and results before returning to idle.
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = EccentricityState.AwaitingSettingsConfirmation;
                // Cancellation and connector failures do not set an error state; every other
                // exception sets InstrumentBusy. The exception is always rethrown.
                if (!(ex is OperationCanceledException || ex is ConnectorException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }

        /// <summary>
        /// Prepares a new measurement.
        /// </summary>
        private void PrepareNewMeasurement()
        {
            // The new measurement's position is one past the finished count. For example, with 2
            // finished the new one gets position 3, which CreateRecord reports as left rear.
            EccentricityTestResult.SetNewMeasurement(Settings.TestWeight, EccentricityTestResult.NumberOfTestMeasurementsFinished + 1);
        }

        /// <summary>
        /// Gets the next state for loading the specific positions.
        /// </summary>
        /// <returns></returns>
        private EccentricityState GetNextLoadState()
        {
            // Maps the finished count to the position to load next: 0 is the center reference,
            // then left front, left rear, right rear and right front, and 5 or more is the final
            // center. For example, 3 finished gives AwaitingLoadRightRear.
            switch (EccentricityTestResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingLoadCenterReference;
                case 1:
                    return EccentricityState.AwaitingLoadLeftFront;
                case 2:
                    return EccentricityState.AwaitingLoadLeftRear;
                case 3:
                    return EccentricityState.AwaitingLoadRightRear;
                case 4:
                    return EccentricityState.AwaitingLoadRightFront;
                case 5:
                    return EccentricityState.AwaitingLoadCenter;
                default:
                    return EccentricityState.AwaitingLoadCenter;
            }
        }

        /// <summary>
        /// Gets the next state for unloading the specific positions.
        /// </summary>
        /// <returns></returns>
        private EccentricityState GetNextUnloadState()
        {
            // Called after a measurement has just finished, so the mapping is shifted by one
            // against GetNextLoadState. A count of 1 means the center reference was just taken,
            // and 0 or anything above 6 falls to AwaitingUnloadCenter.
            switch (EccentricityTestResult.NumberOfTestMeasurementsFinished)
            {
                case 1:
                    return EccentricityState.AwaitingUnloadCenterReference;
                case 2:
                    return EccentricityState.AwaitingUnloadLeftFront;
                case 3:
                    return EccentricityState.AwaitingUnloadLeftRear;
                case 4:
                    return EccentricityState.AwaitingUnloadRightRear;
                case 5:
                    return EccentricityState.AwaitingUnloadRightFront;
                case 6:
                    return EccentricityState.AwaitingUnloadCenter;
                default:
                    return EccentricityState.AwaitingUnloadCenter;
            }
        }

        /// <summary>
        /// Gets the next state for taking the weight at the specific positions.
        /// </summary>
        /// <returns></returns>
        private EccentricityState GetNextAwaitWeightTakeOverState()
        {
            // Uses the same count-to-position mapping as GetNextLoadState, so the takeover state
            // matches the position that was just loaded.
            switch (EccentricityTestResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenterReference;
                case 1:
                    return EccentricityState.AwaitingWeightTakeoverRequestLeftFront;
                case 2:
                    return EccentricityState.AwaitingWeightTakeoverRequestLeftRear;
                case 3:
                    return EccentricityState.AwaitingWeightTakeoverRequestRightRear;
                case 4:
                    return EccentricityState.AwaitingWeightTakeoverRequestRightFront;
                case 5:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenter;
                default:
                    return EccentricityState.AwaitingWeightTakeoverRequestCenter;
            }
        }

        /// <summary>
        /// Gets the next state for waiting for stability for the specific positions.
        /// </summary>
        /// <returns></returns>
        private EccentricityState GetNextAwaitingLoadStability()
        {
            // Same mapping again. It is used when a takeover request arrives while the reading is
            // not yet stable.
            switch (EccentricityTestResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingLoadStabilityCenterReference;
                case 1:
                    return EccentricityState.AwaitingLoadStabilityLeftFront;
                case 2:
                    return EccentricityState.AwaitingLoadStabilityLeftRear;
                case 3:
                    return EccentricityState.AwaitingLoadStabilityRightRear;
                case 4:
                    return EccentricityState.AwaitingLoadStabilityRightFront;
                case 5:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                default:
                    return EccentricityState.AwaitingLoadStabilityCenter;
            }
        }

        /// <summary>
        /// Virtual so that a derived activity can supply the weight sample from another source.
        /// </summary>
        protected virtual async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }

        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // Takes a snapshot of the request and clears it, so each request is acted on in at
            // most one pass. A request set after this line waits for the next pass.
            AsyncRequest asyncRequest = AsyncRequest;
            AsyncRequest = AsyncRequest.None;

            // Undo is ignored when there are no measurements.
            if (asyncRequest == AsyncRequest.Undo)
            {
                if (EccentricityTestResult.TestMeasurements.Any())
                {
                    // After removing the last sample, the state goes to unloading the position
                    // that is now the last finished one. For example, 3 finished becomes 2, which
                    // gives AwaitingUnloadLeftFront. If none are left, the center reference undo
                    // state is used. The switch below still runs in this same pass.
                    EccentricityTestResult.UndoAddWeightSample();
                    State = EccentricityTestResult.NumberOfTestMeasurementsFinished == 0
                        ? EccentricityState.AwaitingLoadCenterReferenceUndo
                        : GetNextUnloadState();
                }
            }

            // The weight is read on every pass, even in states that do not use it.
            IWeightSample weightSample = await GetCurrentWeight(cancellationToken);
            bool isWeightOnAndInTolerance = false;

            // Need to check Weight first even though it is a setting in order to determine whether Weight should be taken :/
            if (State != EccentricityState.ReadyToFinish && State != EccentricityState.SettingsConfirmed)
            {
                // A reading in a unit other than the one in the settings is rejected; a sample
                // with Unit.None skips this check.
                if (weightSample.DisplayUnit != Unit.None && weightSample.DisplayUnit != Settings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else
                {
                    // A missing reading, or a load range other than Normal, is an error except
                    // while the balance mode is switching.
                    if ((weightSample.Reading == null || weightSample.LoadRange != LoadRange.Normal) && State != EccentricityState.SwitchingMode)
                    {
                        ErrorState = ErrorState.NoValidWeight;
                    }
                    else
                    {
                        ErrorState = ErrorState.NoError;
                        // In SwitchingMode the reading can still be null at this point, so the
                        // window check is guarded.
                        if (weightSample.Reading != null)
                        {
                            // The window passed to IsInRange is the test weight in grams times
                            // TargetWeightTolerance. For example, a 200 g test weight and a factor
                            // of 0.05 give new Weight(10). The reading is compared against
                            // ReferenceCenterWeight, not against the test weight itself.
                            isWeightOnAndInTolerance = weightSample.Reading.IsInRange(EccentricityBaseSettings.ReferenceCenterWeight,
                                new Weight(Settings.TestWeight.Gram * Settings.TargetWeightTolerance));
                        }
                    }
                }
            }

            switch (State)
            {
                #region Confirm settings
                case EccentricityState.SettingsConfirmed:
                    // The state machine stays here until the settings are confirmed.
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        // Now we setup stuff a little bit and then let the state machine do its thing.
                        EccentricityTestResult.Reset(Settings.Tolerance, Settings.NumberOfTestsRequested);

                        try
                        {
                            // The callback shows the mode change in State, as
                            // AwaitingApprovedModeSwitch while approval is pending and
                            // SwitchingMode otherwise. Both are no-op states in the switch below.
                            await BalanceModeManager.EnsureModeAsync(
                                BalanceMode.User,
                                (BalanceModeManagerState state) =>
                                {
                                    State = (state == BalanceModeManagerState.AwaitingApprovedSwitching) ?
                                        EccentricityState.AwaitingApprovedModeSwitch : EccentricityState.SwitchingMode;
                                },
                                cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            // A canceled mode switch ends this pass without going on to the
                            // empty-pan step, and State keeps whatever the callback last set.
                            break;
                        }

                        // In order to know weather the balance was changed during the test or not, the statuses are stored at the start of the test.
                        await GetStatusAtStart(cancellationToken);

                        // A new measurement is prepared only when none is pending, so a pending
                        // one is not replaced.
                        if (EccentricityTestResult.PendingMeasurement == null)
                        {
                            PrepareNewMeasurement();
                        }

                        // Nothing further happens until the user confirms the pan is empty.
                        State = EccentricityState.AwaitingPanEmptyConfirmation;
                    }
                    break;
                #endregion

                #region Test
                #region Confirm empty pan
                case EccentricityState.AwaitingPanEmptyConfirmation:
                    if (asyncRequest == AsyncRequest.ConfirmEmptyPan)
                    {
                        try
                        {
                            // The sub-task source lets zeroing be canceled on its own. The
                            // registration below also forwards cancellation of the outer token to
                            // it, and the registration is disposed once zeroing returns.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = EccentricityState.Zeroing;

                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }

                                // After zeroing, loading starts at the position for the current
                                // finished count, which is the center reference on a fresh run.
                                State = GetNextLoadState();
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector failure marks zeroing as failed and then rethrows.
                            // RunAsync's handler then resets everything and returns to idle.
                            EccentricityTestResult.EccTestResult = EccTestResult.ZeroFailed;
                            Result = ExecutorResult.Timeout;
                            State = EccentricityState.ReadyToFinish;
                            throw;
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation and timeouts end the test as ZeroFailed in
                            // ReadyToFinish without throwing, so the user can still finish and
                            // record it.
                            EccentricityTestResult.EccTestResult = EccTestResult.ZeroFailed;
                            Result = ExecutorResult.Canceled;
                            State = EccentricityState.ReadyToFinish;
                        }
                        catch (TimeoutException)
                        {
                            EccentricityTestResult.EccTestResult = EccTestResult.ZeroFailed;
                            Result = ExecutorResult.Timeout;
                            State = EccentricityState.ReadyToFinish;
                        }
                    }
                    break;
                #endregion

                #region Load
                #region Load reference weight at center position
                // After undoing the reference measurement, the state waits until the load leaves
                // the window. Otherwise the weight still on the pan would count as a new load
                // right away.
                case EccentricityState.AwaitingLoadCenterReferenceUndo:
                    if (!isWeightOnAndInTolerance)
                    {
                        State = EccentricityState.AwaitingLoadCenterReference;
                    }
                    break;
                case EccentricityState.AwaitingLoadCenterReference:
                case EccentricityState.AwaitingLoadLeftFront:
                case EccentricityState.AwaitingLoadLeftRear:
                case EccentricityState.AwaitingLoadRightRear:
                case EccentricityState.AwaitingLoadRightFront:
                case EccentricityState.AwaitingLoadCenter:
                    // A load counts as placed once the reading is inside the window, which then
                    // leads to the matching takeover state.
                    if (isWeightOnAndInTolerance)
                    {
                        State = GetNextAwaitWeightTakeOverState();
                    }
                    break;
                    #endregion

                    #region Waiting for take over
                case EccentricityState.AwaitingWeightTakeoverRequestCenterReference:
                    // Removing the load before taking it over goes back to waiting for the load.
                    if (!isWeightOnAndInTolerance)
                    {
                        State = GetNextLoadState();
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // The reference measurement always passes through the stability state,
                        // even if the reading is stable now, because that state also stores
                        // ReferenceCenterWeight.
                        State = EccentricityState.AwaitingLoadStabilityCenterReference;
                    }
                    break;
                case EccentricityState.AwaitingWeightTakeoverRequestLeftFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFront:
                case EccentricityState.AwaitingWeightTakeoverRequestCenter:
                    if (!isWeightOnAndInTolerance)
                    {
                        State = GetNextLoadState();
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // An unstable reading defers the take to the stability state, which stores
                        // the sample as soon as it is stable.
                        if (!weightSample.IsStable)
                        {
                            State = GetNextAwaitingLoadStability();
                        }
                        else
                        {
                            EccentricityTestResult.SetPendingMeasurement(weightSample);

                            // While fewer measurements are finished than requested, the state
                            // moves to unloading this position and a new measurement is prepared.
                            // Otherwise the test is complete.
                            if (EccentricityTestResult.NumberOfTestMeasurementsFinished < Settings.NumberOfTestsRequested)
                            {
                                State = GetNextUnloadState();
                                PrepareNewMeasurement();
                            }
                            else
                            {
                                // Only a Passed test result maps to Passed; every other result
                                // maps to Failed.
                                Result = EccentricityTestResult.TestResult == TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                                State = EccentricityState.ReadyToFinish;
                            }
                        }
                    }
                    break;
                #endregion

                    #region Waiting for stability
                case EccentricityState.AwaitingLoadStabilityCenterReference:
                    // The reference step does not check the window, so the first stable reading is
                    // stored whatever it is.
                    if (weightSample.IsStable)
                    {
                        EccentricityTestResult.SetPendingMeasurement(weightSample);
                        // This reading becomes the center of the window that every later load,
                        // takeover and unload check compares against.
                        EccentricityBaseSettings.ReferenceCenterWeight = weightSample.Reading; // Store reference weight
                        State = GetNextUnloadState();
                        PrepareNewMeasurement();
                    }
                    break;
                case EccentricityState.AwaitingLoadStabilityLeftFront:
                case EccentricityState.AwaitingLoadStabilityLeftRear:
                case EccentricityState.AwaitingLoadStabilityRightRear:
                case EccentricityState.AwaitingLoadStabilityRightFront:
                case EccentricityState.AwaitingLoadStabilityCenter:
                    // If the load leaves the window while waiting for stability, the state returns
                    // to loading the same position.
                    if (!isWeightOnAndInTolerance)
                    {
                        State = GetNextLoadState();
                    }
                    else if (weightSample.IsStable)
                    {
                        EccentricityTestResult.SetPendingMeasurement(weightSample);

                        // Same completion rule as in the takeover states.
                        if (EccentricityTestResult.NumberOfTestMeasurementsFinished < Settings.NumberOfTestsRequested)
                        {
                            State = GetNextUnloadState();
                            PrepareNewMeasurement();
                        }
                        else
                        {
                            Result = EccentricityTestResult.TestResult == TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                            State = EccentricityState.ReadyToFinish;
                        }
                    }
                    break;
                    #endregion
                #endregion

                #region Unload
                case EccentricityState.AwaitingUnloadCenterReference:
                case EccentricityState.AwaitingUnloadLeftFront:
                case EccentricityState.AwaitingUnloadLeftRear:
                case EccentricityState.AwaitingUnloadRightRear:
                case EccentricityState.AwaitingUnloadRightFront:
                case EccentricityState.AwaitingUnloadCenter:
                    // The next position is loaded only after the reading leaves the window.
                    // GetNextLoadState then picks the position after the one just measured.
                    if (!isWeightOnAndInTolerance)
                    {
                        State = GetNextLoadState();
                    }
                    break;
                #endregion
                #endregion

                #region Finishing
                #region Ready to finish state
                case EccentricityState.ReadyToFinish:
                    // Finished is set only after the record is written. That state ends the loop
                    // in RunAsync, which then raises Completed.
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        await CreateRecord(cancellationToken);
                        State = EccentricityState.Finished;
                    }
                    break;
                    #endregion

                    #region Utilized states
                case EccentricityState.SwitchingMode:
                case EccentricityState.AwaitingApprovedModeSwitch:
                case EccentricityState.CreatingRecord:
                case EccentricityState.Zeroing:
                case EccentricityState.AwaitingLoadLeft:
                case EccentricityState.AwaitingLoadRear:
                case EccentricityState.AwaitingLoadRight:
                case EccentricityState.AwaitingLoadFront:
                case EccentricityState.AwaitingWeightTakeoverRequestLeft:
                case EccentricityState.AwaitingWeightTakeoverRequestRear:
                case EccentricityState.AwaitingWeightTakeoverRequestRight:
                case EccentricityState.AwaitingWeightTakeoverRequestFront:
                case EccentricityState.AwaitingWeightTakeoverRequestCenterTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftFrontTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestLeftRearTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestRightRearTimed:
                case EccentricityState.AwaitingWeightTakeoverRequestRightFrontTimed:
                case EccentricityState.AwaitingLoadStabilityLeft:
                case EccentricityState.AwaitingLoadStabilityRear:
                case EccentricityState.AwaitingLoadStabilityRight:
                case EccentricityState.AwaitingLoadStabilityFront:
                case EccentricityState.AwaitingUnloadLeft:
                case EccentricityState.AwaitingUnloadRear:
                case EccentricityState.AwaitingUnloadRight:
                case EccentricityState.AwaitingUnloadFront:
                    // These states do nothing here; State stays as it is until something else
                    // changes it.
                    break;
                    #endregion
                    #endregion
            }
        }

        protected virtual async Task GetStatusAtStart(CancellationToken cancellationToken)
        {
            // The start statuses are kept so that CreateRecord can write them next to the statuses
            // read at the end.
            BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
            AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);
        }

        /// <summary>
        /// Resets the settings to default.
        /// </summary>
        public override void ResetSettingsToDefault()
        {
            EccentricityBaseSettings.ResetToDefaults();
        }

        /// <summary>
        /// Resets the settings and the test result to default.
        /// </summary>
        protected override void ResetInternal()
        {
            // Settings are reset before results, because the result reset reads the tolerance and
            // requested count from the settings.
            ResetSettingsToDefault();
            ResetTestResultToDefault();
        }

        /// <summary>
        /// Resets the test result to default.
        /// </summary>
        protected virtual void ResetTestResultToDefault()
        {
            // Clears issues, results, the executor result and the error state, but leaves State
            // unchanged.
            PendingIssueProvider.ClearIssues();
            EccentricityTestResult.Reset(Settings.Tolerance, Settings.NumberOfTestsRequested);
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
        }

        /// <summary>
        /// Tells the state machine to take the weight from the balance.
        /// </summary>
        public override void TakeWeight()
        {
            // Taking a weight is allowed only in the takeover states listed here. The request is
            // acted on by the next RunStateMachine pass.
            if (State != EccentricityState.AwaitingWeightTakeoverRequestCenterReference &&
                State != EccentricityState.AwaitingWeightTakeoverRequestLeftFront &&
                State != EccentricityState.AwaitingWeightTakeoverRequestLeftRear &&
                State != EccentricityState.AwaitingWeightTakeoverRequestRightRear &&
                State != EccentricityState.AwaitingWeightTakeoverRequestRightFront &&
                State != EccentricityState.AwaitingWeightTakeoverRequestCenter &&
                State != EccentricityState.AwaitingEmptyTakeoverRequest)
            {
                throw new InvalidOperationException();
            }
            AsyncRequest = AsyncRequest.TakeWeight;
        }
        #endregion

        #region Record

        /// <summary>
        /// Builds a result record for norm external eccentricity.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>An async task.</returns>
        private async Task CreateRecord(CancellationToken cancellationToken)
        {
            // The record is named after the runtime type, so a derived activity produces records
            // under its own type name.
            RecordService.StartRecord(GetType().FullName);
            RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
            // The start statuses come from GetStatusAtStart and the end statuses are read from the
            // balance now.
            RecordService.AppendPart(BalanceStartStatus);
            RecordService.AppendPart(AdjustmentStartStatus);
            RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
            RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

            FormattedResult recordBody = new FormattedResult();

            recordBody.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
            recordBody.AppendParameter(new Parameter { Key = "Balance:TestWeightTitle", Value = FormatWeight(Settings.TestWeight) });
            recordBody.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(Settings.Tolerance) });

            recordBody.AppendTitle(new Title { Key = "Balance:Measurement" });
            recordBody.AppendTableHeader(new TableHeader3()
            {
                Keys = new string[] { "Balance:Nr", "Balance:Weight", "Balance:Deviation", "Balance:Position", "Balance:Timestamp" }
            });
            // One table row is written for each measurement, in list order.
            foreach (var testMeasurement in EccentricityTestResult.TestMeasurements)
            {
                string position = "Balance:";
                switch (testMeasurement.Position)
                {
                    // Positions 1 and 6 are both center, the reference and the final check. Any
                    // other value leaves the position column empty.
                    case 1:
                    case 6:
                        position += "Center";
                        break;
                    case 2:
                        position += "Leftfront";
                        break;
                    case 3:
                        position += "Leftrear";
                        break;
                    case 4:
                        position += "Rightrear";
                        break;
                    case 5:
                        position += "Rightfront";
                        break;
                    default:
                        position = String.Empty;
                        break; // This should never occur.
                }

                // Measurements without a timestamp show the NA key. Otherwise the time is written
                // in the "G" format of the current culture.
                string timestamp = "Balance:NA";
                if (testMeasurement.Timestamp != null)
                {
                    timestamp = testMeasurement.Timestamp?.ToString("G");
                }

                recordBody.AppendTableRow(new TableRow3()
                {
                    Values = new string[]
                    {
                        testMeasurement.Position.ToString(),
                        FormatWeight(testMeasurement.MeasurementWeight),
                        testMeasurement.Deviation != null ? FormatWeight(testMeasurement.Deviation) : "Balance:NA",
                        position,
                        timestamp,
                    }
                });
            }

            recordBody.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            recordBody.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(Settings.Tolerance) });
            recordBody.AppendParameter(new Parameter
            {
                Key = "Balance:Deviation",
                Value = FormatWeight(EccentricityTestResult.EccentricityDeviation)
            });
            // A Timeout executor result is reported as TestResult.Timeout in place of the computed
            // test result.
            recordBody.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:TestResult",
                Value = EnumToTranslatableKey.GetKey(
                    Result == ExecutorResult.Timeout ? TestResult.Timeout : EccentricityTestResult.TestResult)
            });

            RecordService.AppendPart(recordBody);
            // The record is finished only after all parts are appended.
            RecordService.FinishRecord();
        }
        #endregion
    }
}
