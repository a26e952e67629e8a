/*
 * Runs an external-weight repeatability test on a balance as a polled state machine: RunAsync
 * calls RunStateMachine once per CycleTime until the state reaches Finished or FinishedForRepeat.
 * Public commands only store an AsyncRequest, and the next cycle reads and clears it, so user
 * actions take effect asynchronously. Each cycle takes a weight sample, checks its unit and load
 * range, and compares it with bands sized at 40 % of the test or tare weight to step through
 * zeroing, taring, loading and unloading. Measurements are filled through the shared
 * _pendingMeasurement, pretests first. At the end CreateRecord writes the record and, when the
 * object was built with a report handler, a customer report section.
 */
#region Using Directives

using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

using ICustomerReportFileHandler = PRIRONOR.Lars3.ICustomerReportFileHandler;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;
using Title = PRIRONOR.Lars3.Record.Title;


#endregion

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External
{
    /// <summary>
    /// The instrument and method to repeatability testing.
    /// </summary>
    public class ExternalRepeatabilityBaseTestActivity : RepeatabilityBaseTestActivity
    {
        #region Private and Protected Iteration

        private static readonly ILogger Logger = new Logger();

        /// <summary>
        /// One shared Issue instance; RunStateMachine removes it from PendingIssueProvider by
        /// reference whenever there is no usable reading or the reading has at least TestWeightD
        /// decimals.
        /// </summary>
        private static readonly Issue ReadabilityIssue = new Issue(IssueCategory.Warning, Text.ReadabilityWarning);

        /// <summary>
        /// Stays null when the constructor without a handler is used; it is only read from
        /// CreateCustomerReportEntry, which runs only when _needsCustomerReportEntry is true.
        /// </summary>
        private readonly ICustomerReportFileHandler _customerReportFileHandler;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly ICore _core;
        /// <summary>
        /// Set by the constructor that was used: false without a report handler, true with one.
        /// CreateRecord checks it before writing a customer report entry.
        /// </summary>
        private readonly bool _needsCustomerReportEntry;
        /// <summary>
        /// The measurement currently being filled. PrepareNewMeasurement adds it to the result list
        /// as soon as it is created, so the list can end with an entry that has no weighings yet.
        /// Undo replaces it with the entry returned by UndoAddWeightSample.
        /// </summary>
        private ExternalRepeatabilityBaseTestMeasurement _pendingMeasurement;
        /// <summary>
        /// Fraction of the nominal weight used as the band argument to IsInRange. With a 200 g test
        /// weight, the band passed is 80 g, both for the loaded check and for the near-zero unload
        /// check.
        /// </summary>
        private static readonly decimal TargetWeightTolerance = 0.4M;
        #endregion

        #region Public Iteration

        public override string Name => Text.ExternalRepeatabilityTestTitle;

        /// <summary>
        /// Creates the settings object lazily on first access. The casts in
        /// ExternalRepeatTestSettings succeed only while ActivityTestSettings holds an
        /// ExternalRepeatabilityBaseSettings.
        /// </summary>
        public override RepeatabilityBaseSettings RepeatTestSettings =>
            ActivityTestSettings ?? (ActivityTestSettings = new ExternalRepeatabilityBaseSettings());

        /// <summary>
        /// Lazily creates the result object, in the same way as the settings.
        /// ExternalRepeatTestResult depends on this concrete type for its cast.
        /// </summary>
        public override RepeatabilityBaseTestResult RepeatTestResult =>
            ActivityTestResult ?? (ActivityTestResult = new ExternalRepeatabilityBaseTestResult());

        #endregion

        public ExternalRepeatabilityBaseSettings ExternalRepeatTestSettings =>
            (ExternalRepeatabilityBaseSettings) RepeatTestSettings;

        public ExternalRepeatabilityBaseTestResult ExternalRepeatTestResult =>
            (ExternalRepeatabilityBaseTestResult) RepeatTestResult;

        public bool IsLowLoadAvailable => ExternalRepeatTestSettings.IsLowLoadAvailable();

        /// <summary>
        ///     Getter for Core - accessible to deriving children
        /// </summary>
        protected ICore Core => _core;

        #region Constructors

        /// <summary>
        /// Builds the activity without a customer report handler, so no customer report entry is
        /// written after a run.
        /// </summary>
        public ExternalRepeatabilityBaseTestActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, ICore core) : base(recordService, balance, balanceModeManager,
            weightProvider, testSpecificationProvider)
        {
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (core == null) throw new ArgumentNullException(nameof(core));
            _needsCustomerReportEntry = false;
            _balanceModeManager = balanceModeManager;
            _core = core;
        }

        /// <summary>
        /// Builds the activity with a customer report handler, so CreateRecord also calls
        /// CreateCustomerReportEntry after finishing the record.
        /// </summary>
        public ExternalRepeatabilityBaseTestActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, ICore core, ICustomerReportFileHandler customerReportFileHandler ) : base(recordService, balance, balanceModeManager,
            weightProvider, testSpecificationProvider)
        {
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (core == null) throw new ArgumentNullException(nameof(core));
            _needsCustomerReportEntry = true;
            _customerReportFileHandler = customerReportFileHandler;
            _balanceModeManager = balanceModeManager;
            _core = core;
        }

        #endregion

        #region Protected Iteration

        /// <summary>
        /// Refuses to start unless the core is connected. It then loads the specification and
        /// resets internal state before calling the base initialization.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            try
            {
                await OnInitializeSpecificationAsync(cancellationToken);
            }
            catch (UnsupportedUnitException e)
            {
                // An unsupported unit from the specification is rethrown as
                // InvalidOperationException carrying a localized message, with the original
                // exception kept as the inner exception.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            ResetInternal();
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        ///     activity has unsaved data if sth. was loaded into the testsettings or TestMeasurements
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (State == RepeatabilityState.Finished)
                {
                    return false;
                }
                if (ExternalRepeatTestSettings.HasModifications)
                {
                    return true;
                }
                // PrepareNewMeasurement adds an empty entry as soon as the run starts, so a list
                // with entries does not by itself mean data exists. Only the weighings on the
                // first entry are checked.
                if (ExternalRepeatTestResult.ReadOnlyTestMeasurements.Any() == false)
                {
                    return false;
                }
                var firstMeasurement = ExternalRepeatTestResult.ReadOnlyTestMeasurements.First();
                return firstMeasurement.EmptyPanWeighing != null || firstMeasurement.TestWeightWeighing != null; // true if anything has been weighed
            }
        }

        /// <summary>
        /// Drives the cycles until a finishing state is reached. Any exception, including the one
        /// that a Reset request raises, ends in the catch block. There the activity resets to
        /// AwaitingStart and the exception is rethrown.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Skip the blocking START REQUIRED state - the run will request it later dependent on the loaded settings.
            State = RepeatabilityState.SettingsConfirmed;
            
            try
            {
                AsyncReq = AsyncRequest.None;
                while (State != RepeatabilityState.Finished && State != RepeatabilityState.FinishedForRepeat)
                {
                    await RunStateMachine(cancellationToken);
                    // The delay sets the polling rate. With a cancelled token it throws, which
                    // ends the loop through the catch block below.
                    await Task.Delay(CycleTime, cancellationToken);
                }

                if (State == RepeatabilityState.Finished)
                {
                    RaiseCompleted();
                }
                else if (State == RepeatabilityState.FinishedForRepeat)
                {
                    // Repeat keeps the current settings: only the result is reset, with the same
                    // tolerance and test count, before the activity returns to AwaitingStart.
                    PreResetInternal();
                    RepeatTestResult.Reset(RepeatTestSettings.Tolerance, RepeatTestSettings.NumberOfTestsRequested);
                    State = RepeatabilityState.AwaitingStart;
                }
                else
                {
                    ResetInternal();
                    State = RepeatabilityState.AwaitingStart;
                }
            }
            catch (Exception e)
            {
                // A cancellation (for example from a Reset request) only marks the result as
                // Canceled. Any other exception also sets ErrorState to InstrumentBusy.
                Result = ExecutorResult.Canceled;
                ResetInternal();

                State = RepeatabilityState.AwaitingStart;
                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }

        /// <summary>
        /// Pretests come first. While fewer pretests than requested are finished, the new entry is
        /// a Pretest with an id of "P" plus the next number. After that, entries are Tests with
        /// plain numbers. For example, with 2 pretests requested and 1 finished, the next id is
        /// "P2"; once both are finished, the next id is "1".
        /// </summary>
        private void PrepareNewMeasurement()
        {
            if (ExternalRepeatTestResult.NumberOfPretestMeasurementsFinished < ExternalRepeatTestSettings.NumberOfPretestsRequested)
            {
                _pendingMeasurement = new ExternalRepeatabilityBaseTestMeasurement(
                    MeasurementType.Pretest, $"P{ExternalRepeatTestResult.NumberOfPretestMeasurementsFinished + 1}");
            }
            else
            {
                _pendingMeasurement = new ExternalRepeatabilityBaseTestMeasurement(
                    MeasurementType.Test, (ExternalRepeatTestResult.NumberOfTestMeasurementsFinished + 1).ToString() ?? "");
            }

            ExternalRepeatTestResult.AddTestMeasurement(_pendingMeasurement);
        }

        /// <summary>
        /// Overridable hook for the sample source; the default asks the WeightProvider for the
        /// current weight.
        /// </summary>
        protected virtual async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }

        /// <summary>
        /// Overridable hook for taring; the default tares the balance directly.
        /// </summary>
        protected virtual async Task TareAsync( CancellationToken cancellationToken)
        {
            await Balance.TareAsync( cancellationToken);
        }
        


        /// <summary>
        /// One polling step. It consumes at most one request, takes a weight sample, and makes at
        /// most one state transition through the switch, except where a case calls the balance.
        /// </summary>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is read and cleared at once, so each request is handled in at most one
            // cycle. Requests that do not fit the current state are dropped, not queued. A request
            // that GetPreviousState sets during an Undo survives to the next cycle because the
            // clearing has already happened.
            var currentReq = AsyncReq;
            AsyncReq = AsyncRequest.None;

            if ( currentReq == AsyncRequest.Undo )
			{

				// Undo does nothing on an empty list. Otherwise the result removes the last
				// weighing and returns the entry to continue filling. That entry must be stored
				// before GetPreviousState runs, because GetPreviousState inspects it.
				if ( ExternalRepeatTestResult.ReadOnlyTestMeasurements.Any() )
				{
					_pendingMeasurement = ExternalRepeatTestResult.UndoAddWeightSample( );

					Result = ExecutorResult.NotAvailable;
					State = GetPreviousState( );
				}
            }
            else
            {
                // Finish and Repeat are honoured only in ReadyToFinish. The state is set before
                // the record is written, and the early return skips weighing for this cycle.
                if (currentReq == AsyncRequest.Finish && State == RepeatabilityState.ReadyToFinish)
                {
                    State = RepeatabilityState.Finished;
                    await CreateRecord(cancellationToken);
                    return;
                }

                if (currentReq == AsyncRequest.Repeat && State == RepeatabilityState.ReadyToFinish)
                {
                    State = RepeatabilityState.FinishedForRepeat;
                    await CreateRecord(cancellationToken);
                    return;
                }

                if (currentReq == AsyncRequest.Reset)
                {
                    // Reset is turned into a cancellation so that RunAsync's catch block performs
                    // the reset and rethrows.
                    throw new OperationCanceledException();
                }

                // This request is set by GetPreviousState when Undo goes back to the tare step.
                // Processing then continues in the same cycle.
                if (currentReq == AsyncRequest.ClearTareWeight)
                {
                    await Balance.ClearTareAsync(cancellationToken);
                }
            }
            
            
            // In these states no sample is taken, and any earlier error indication is cleared.
            if (State == RepeatabilityState.ReadyToFinish 
                || State == RepeatabilityState.Finished
                || State == RepeatabilityState.FinishedForRepeat)
            {
                ErrorState = ErrorState.NoError;
                return;
            }

            //Do a weighing and check if is within chosen target weight.
            //If yes: Go to next state, or finish. If no: go to next state and wait for result.
            //Keep track of measurement results.
            var currentWeightSample = await GetCurrentWeight(cancellationToken);
            var isWithinLoadTolerance = false;
            var isWithinTargetWeightTolerance = false;
            var isWithinTareWeightTolerance = false;

            // In SettingsConfirmed the sample is not checked and the three flags stay false.
            // Elsewhere a sample is discarded when its display unit differs from the configured
            // unit (Unit.None is accepted). It is also discarded when it has no reading or is
            // outside the normal load range, except while the mode is being switched.
            if (State != RepeatabilityState.ReadyToFinish && State != RepeatabilityState.SettingsConfirmed)
            {
                if (currentWeightSample.DisplayUnit != Unit.None
                    && currentWeightSample.DisplayUnit != ExternalRepeatTestSettings.MeasurementUnit)
                {
                    // Nulling the sample forces all three tolerance flags to false, so no waiting
                    // state can advance on this cycle.
                    currentWeightSample = null;
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if ((currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal) &&
                         State != RepeatabilityState.SwitchingMode)
                {
                    currentWeightSample = null;
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;
                }

                if (currentWeightSample == null || currentWeightSample.Reading == null || currentWeightSample.Reading.Decimals >= ExternalRepeatTestSettings.TestWeightD)
                {
                    PendingIssueProvider.RemoveIssue(ReadabilityIssue);
                }

                // Near-empty check: the reading must lie in the band around zero sized at 40 % of
                // the test weight. The switch cases below only dereference currentWeightSample
                // after one of these flags is true, which guarantees a non-null sample.
                isWithinLoadTolerance = currentWeightSample?.Reading != null &&
                                        currentWeightSample.Reading.IsInRange(Weight.Zero,
                                            new Weight(ExternalRepeatTestSettings.TestWeight.Gram * TargetWeightTolerance));
                isWithinTargetWeightTolerance = currentWeightSample?.Reading != null &&
                                                currentWeightSample.Reading.IsInRange(
                                                    ExternalRepeatTestSettings.TestWeight,
                                                    new Weight(ExternalRepeatTestSettings.TestWeight.Gram * TargetWeightTolerance));
                // The tare band is scaled from the tare weight itself. With a 50 g tare, the band
                // argument is 20 g around 50 g.
                isWithinTareWeightTolerance = currentWeightSample?.Reading != null &&
                                                currentWeightSample.Reading.IsInRange(
                                                    ExternalRepeatTestSettings.TareWeight,
                                                    new Weight(ExternalRepeatTestSettings.TareWeight.Gram * TargetWeightTolerance));
            }

            switch (State)
            {
                // First cycle of a run. The result is reset and the first entry is prepared before
                // the balance mode is switched. The status record starts only after a successful
                // switch. If the switch is cancelled, the state stays as the mode callback last
                // set it.
                case RepeatabilityState.SettingsConfirmed:
                    Result = ExecutorResult.NotAvailable;
                    ExternalRepeatTestResult.Reset(ExternalRepeatTestSettings.Tolerance, ExternalRepeatTestSettings.NumberOfTestsRequested);
                    PrepareNewMeasurement();

                    if (await SwitchBalanceMode(cancellationToken))
                    {
                        await StartStatusRecord(cancellationToken);
                        State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }

                    break;
                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    if (currentReq == AsyncRequest.ConfirmPanEmpty)
                    {
                        State = RepeatabilityState.Zeroing;
                        try
                        {
                            // The linked source is exposed through SubTaskCancellationToken so
                            // zeroing can be cancelled on its own. The using block disposes it
                            // once zeroing ends.
                            using (SubTaskCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(new[] { cancellationToken }))
                            {
                                await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                            }
                        }
                        catch (TimeoutException)
                        {
                            // A zeroing timeout or cancellation does not end the run. It jumps to
                            // ReadyToFinish with a matching Result, so the user can still finish
                            // and record.
                            Result = ExecutorResult.Timeout;
                            State = RepeatabilityState.ReadyToFinish;
                            break;
                        }
                        catch (OperationCanceledException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = RepeatabilityState.ReadyToFinish;
                            break;
                        }

                        // A positive tare weight takes priority over zero reading. The tare path
                        // later rejoins through AwaitingEmptyStability.
                        if (ExternalRepeatTestSettings.TareWeight.Gram > 0) // tare weight
                        {
                            State = RepeatabilityState.AwaitingTareWeight;
                        }
                        else if (ExternalRepeatTestSettings.IsUsingZeroReading) // zero reading and no tare weight
                        {
                            State = RepeatabilityState.AwaitingEmptyTakeoverRequest;
                        }
                        else // no zero reading
                        {
                            State = RepeatabilityState.AwaitingLoad;
                        }
                    }

                    break;
                case RepeatabilityState.AwaitingTareWeight:
                    // The tare container must be placed before the operator can confirm it.
                    if (isWithinTareWeightTolerance)
                    {
                        State = RepeatabilityState.AwaitingTareWeightTakeoverRequest;
                    }
                    break;

                case RepeatabilityState.AwaitingTareWeightTakeoverRequest:
                    if (!isWithinTareWeightTolerance)
                    {
                        // The state falls back to AwaitingTareWeight, and a confirmation in the
                        // same cycle does not tare.
                        State = RepeatabilityState.AwaitingTareWeight;
                    } 
                    
                    else if (currentReq == AsyncRequest.ConfirmTareWeight)
                    {
                        State = RepeatabilityState.Taring;
                        await TareAsync(cancellationToken);
                        // After taring, the state waits for a stable near-zero reading. That
                        // reading is stored as the empty-pan value only when zero reading is
                        // enabled.
                        State = RepeatabilityState.AwaitingEmptyStability;
                    }
                    break;
                case RepeatabilityState.AwaitingLoad:
                    if (isWithinTargetWeightTolerance)
                    {
                        State = RepeatabilityState.AwaitingWeightTakeoverRequest;
                    }
                    break;
                // Leaving the target band drops back to AwaitingLoad. A TakeWeight request on an
                // unstable reading is not refused: it moves to AwaitingLoadStability, which takes
                // the weight on its own once the reading settles.
                case RepeatabilityState.AwaitingWeightTakeoverRequest:
                    if (!isWithinTargetWeightTolerance)
                    {
                        State = RepeatabilityState.AwaitingLoad;
                    }
                    else if (currentReq == AsyncRequest.TakeWeight)
                    {
                        if (!currentWeightSample.IsStable)
                        {
                            State = RepeatabilityState.AwaitingLoadStability;
                        }
                        else
                        {
                            _pendingMeasurement.SetTestWeightWeighing(currentWeightSample);

                            // The finished-test counter is read after this weighing is stored.
                            // While it is below the requested count, the operator must unload and
                            // a new entry is prepared. Otherwise the overall result is converted
                            // and the run waits for Finish or Repeat.
                            if (ExternalRepeatTestResult.NumberOfTestMeasurementsFinished <
                                ExternalRepeatTestSettings.NumberOfTestsRequested)
                            {
                                State = RepeatabilityState.AwaitingUnload;
                                PrepareNewMeasurement();
                            }
                            else //Finish test
                            {
								Result = ConvertTestResultToActivityResult(ExternalRepeatTestResult.TestResult);
								State = RepeatabilityState.ReadyToFinish;
                            }
                        }

                    }
                    break;
                case RepeatabilityState.AwaitingLoadStability:
                    if (!isWithinTargetWeightTolerance)
                    {
                        State = RepeatabilityState.AwaitingLoad;
                    }
                    else if (currentWeightSample.IsStable)
                    {
                        // Same completion logic as the TakeWeight branch, reached without a
                        // further request once the reading is stable inside the target band.
                        _pendingMeasurement.SetTestWeightWeighing(currentWeightSample);

                        if (ExternalRepeatTestResult.NumberOfTestMeasurementsFinished <
                            ExternalRepeatTestSettings.NumberOfTestsRequested)
                        {
                            State = RepeatabilityState.AwaitingUnload;
                            PrepareNewMeasurement();
                        }
                        else //Finish test
                        {
							Result = ConvertTestResultToActivityResult(ExternalRepeatTestResult.TestResult);
							State = RepeatabilityState.ReadyToFinish;
                        }
                    }
                    break;
                case RepeatabilityState.AwaitingUnload:
                    // Unloading is detected by the reading falling inside the near-zero band. With
                    // zero reading enabled, the next step is an empty-pan takeover; otherwise the
                    // next load is awaited directly.
                    if (isWithinLoadTolerance)
                    {
                        State = ExternalRepeatTestSettings.IsUsingZeroReading ? RepeatabilityState.AwaitingEmptyTakeoverRequest : RepeatabilityState.AwaitingLoad;
                    }
                    break;
                case RepeatabilityState.AwaitingEmptyTakeoverRequest:
                    // Lifting the reading out of the near-zero band returns to AwaitingUnload. A
                    // TakeWeight on a stable reading stores the empty-pan value; an unstable
                    // reading defers to AwaitingEmptyStability.
                    if (!isWithinLoadTolerance)
                    {
                        State = RepeatabilityState.AwaitingUnload;
                    }
                    else if (currentReq == AsyncRequest.TakeWeight)
                    {
                        if (currentWeightSample.IsStable)
                        {
                            _pendingMeasurement.SetEmptyPanWeighing(currentWeightSample);
                            State = RepeatabilityState.AwaitingLoad;
                        }
                        else
                        {
                            State = RepeatabilityState.AwaitingEmptyStability;
                        }
                    }
                    break;
                case RepeatabilityState.AwaitingEmptyStability:
                    // Shared by the tare path and the empty takeover path. The empty-pan value is
                    // stored only with zero reading enabled, so after taring without zero reading
                    // the measurement has no empty-pan weighing.
                    if (!isWithinLoadTolerance)
                    {
                        State = RepeatabilityState.AwaitingUnload;
                    }
                    else if (currentWeightSample.IsStable)
                    {
                        if (ExternalRepeatTestSettings.IsUsingZeroReading)
                        {
                            _pendingMeasurement.SetEmptyPanWeighing(currentWeightSample);
                        }
                        State = RepeatabilityState.AwaitingLoad;
                    }
                    break;
            }
        }

        /// <summary>
        /// Chooses where Undo resumes, based on the entry returned by UndoAddWeightSample. Without
        /// zero reading it always resumes at AwaitingLoad. With zero reading, an entry that still
        /// holds its empty-pan value resumes at AwaitingLoad. Otherwise it resumes at
        /// AwaitingUnload, except when only one entry is left and a tare weight is configured: then
        /// it also requests ClearTareWeight and restarts at AwaitingTareWeight. With no entries
        /// left, the state is unchanged.
        /// </summary>
        protected virtual RepeatabilityState GetPreviousState()
        {
            var previousState = State;
            if (!ExternalRepeatTestSettings.IsUsingZeroReading)
            {
                previousState = RepeatabilityState.AwaitingLoad;
            }
            else
            {
                // Zero reading is enabled
                if (_pendingMeasurement.EmptyPanWeighing != null)
                {
                    // From within the same measurement
                    previousState = RepeatabilityState.AwaitingLoad;
                }
                else if (ExternalRepeatTestResult.ReadOnlyTestMeasurements.Any())
                {
                    // Previous measurement
                    if (ExternalRepeatTestResult.ReadOnlyTestMeasurements.Count == 1)
                    {
                        if (ExternalRepeatTestSettings.TareWeight.Gram > 0)
                        {
                            AsyncReq = AsyncRequest.ClearTareWeight;
                            previousState = RepeatabilityState.AwaitingTareWeight;
                        }
                        else
                        {
                            previousState = RepeatabilityState.AwaitingUnload;
                        }
                    }
                    else
                    {
                        previousState = RepeatabilityState.AwaitingUnload;
                    }
                }
            }

            return previousState;
        }

        /// <summary>
        /// Every outcome other than Passed, not just an explicit failure, is reported as Failed.
        /// </summary>
        protected virtual ExecutorResult ConvertTestResultToActivityResult(TestResult testResult)
        {
            if (testResult != TestResult.Passed)
            {
                return ExecutorResult.Failed;
            }

            return ExecutorResult.Passed;
        }

        /// <summary>
        /// Requests User mode. While the manager is busy, the callback shows SwitchingMode as the
        /// activity state, and it restores SettingsConfirmed when the manager is ready. A
        /// cancellation is caught and reported as false rather than rethrown.
        /// </summary>
        protected virtual async Task<bool> SwitchBalanceMode(CancellationToken cancellationToken)
        {
            var bResult = true;
            try
            {
                await _balanceModeManager.EnsureModeAsync(BalanceMode.User, state =>
                 {
                     State = state == BalanceModeManagerState.Ready ? RepeatabilityState.SettingsConfirmed : RepeatabilityState.SwitchingMode;
                 }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                bResult = false;
            }

            return bResult;
        }

        #endregion

        #region Public Commands
        /// <summary>
        /// Mirrors GetPreviousState. With no entries, nothing can be undone. With a single entry,
        /// there must be a weighing to remove: the empty-pan value when zero reading is on,
        /// otherwise the test-weight value. With two or more entries, Undo is always allowed.
        /// </summary>
        public bool CanUndo()
        {
            if (ExternalRepeatTestResult.ReadOnlyTestMeasurements.Count < 1)
            {
                return false;
            }
            else if (ExternalRepeatTestResult.ReadOnlyTestMeasurements.Count == 1)
            {
                return ExternalRepeatTestSettings.IsUsingZeroReading ? ExternalRepeatTestResult.ReadOnlyTestMeasurements.Last().EmptyPanWeighing != null : ExternalRepeatTestResult.ReadOnlyTestMeasurements.Last().TestWeightWeighing != null;
            }

            return true;
        }

        /// <summary>
        /// Only records the request; the next RunStateMachine cycle performs it. A later command
        /// issued before that cycle replaces it.
        /// </summary>
        public void Undo()
        {
            AsyncReq = AsyncRequest.Undo;
        }

        /// <summary>
        /// Takes effect only if the next cycle finds the state in AwaitingTareWeightTakeoverRequest
        /// with the tare still in tolerance.
        /// </summary>
        public void ConfirmTareWeight()
        {
            AsyncReq = AsyncRequest.ConfirmTareWeight;
        }

        #endregion


        /// <summary>
        /// Builds the record parts in a fixed order: the start statuses, the end statuses, then
        /// settings, per-measurement rows and overall figures. Any exception while building is
        /// logged at debug level and swallowed. FinishRecord still runs, so a partial record is
        /// closed. Exceptions from the customer report entry are ignored entirely.
        /// </summary>
        protected override async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                RecordService.StartRecord(GetType().FullName);
                RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
                RecordService.AppendPart(BalanceStartStatus);
                RecordService.AppendPart(AdjustmentStartStatus);
                RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
                RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

                var resultList = new FormattedResult();

                resultList.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
                resultList.AppendParameter(new Parameter { Key = "Balance:NominalWeight", Value = FormatWeight(ExternalRepeatTestSettings.TestWeight) });
                resultList.AppendParameter(new TranslatableParameter { Key = "Balance:WeightClass", Value = EnumToTranslatableKey.GetKey(ExternalRepeatTestSettings.WeightClass) });
                resultList.AppendParameter(new Parameter { Key = "Balance:TareWeight", Value = FormatWeight(ExternalRepeatTestSettings.TareWeight) });
                resultList.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(ExternalRepeatTestSettings.Tolerance) });
                resultList.AppendParameter(new Parameter { Key = "Balance:NumberOfPretests", Value = ExternalRepeatTestSettings.NumberOfPretestsRequested.ToString() });
                resultList.AppendParameter(new Parameter { Key = "Balance:NumberOfTests", Value = ExternalRepeatTestSettings.NumberOfTestsRequested.ToString() });
                resultList.AppendParameter(new Parameter { Key = "Balance:WithZeroReading", Value = ExternalRepeatTestSettings.IsUsingZeroReading ? Text.True : Text.False });

                resultList.AppendTitle(new Title { Key = "Balance:MeasurementResults" });
                // Each row has five values in the header's order. Missing weighings or timestamps
                // are passed as null values to FormatWeight or as a null string.
                resultList.AppendTableHeader(new TableHeader { Keys = new[] { "Balance:Measurement", "Balance:WithoutTestWeight", "Balance:WithTestWeight", "Balance:Deviation", "Balance:Timestamp" } });

                foreach (var measurement in ExternalRepeatTestResult.ReadOnlyTestMeasurements)
                {
                    resultList.AppendTableRow(new TableRow { Values = new[]
                    {
                        measurement.SampleId,
                        FormatWeight(measurement.EmptyPanWeighing?.Reading),
                        FormatWeight(measurement.TestWeightWeighing?.Reading),
                        FormatWeight(((ExternalRepeatabilityBaseTestMeasurement)measurement).Deviation),
                        measurement.Timestamp.HasValue ? measurement.Timestamp.GetValueOrDefault().ToString() : null
                    } });
                }

                resultList.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
                resultList.AppendParameter(new Parameter { Key = "Balance:Mean", Value = FormatWeight(ExternalRepeatTestResult.MeanDeviation) });
                resultList.AppendParameter(new Parameter { Key = "Balance:Min", Value = FormatWeight(ExternalRepeatTestResult.MinDeviation) });
                resultList.AppendParameter(new Parameter { Key = "Balance:Max", Value = FormatWeight(ExternalRepeatTestResult.MaxDeviation) });
                resultList.AppendParameter(new Parameter { Key = "Balance:StandardDeviation", Value = FormatWeight(ExternalRepeatTestResult.StandardDeviation) });
                resultList.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(ExternalRepeatTestSettings.Tolerance) });
                // A zeroing timeout is recorded as TestResult.Timeout, whatever the result object
                // itself reports.
                resultList.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result == ExecutorResult.Timeout ? TestResult.Timeout : ExternalRepeatTestResult.TestResult) });

                RecordService.AppendPart(resultList);
            }
            catch (Exception recordException)
            {
                Logger.Debug(recordException);
            }
            RecordService.FinishRecord();
            if (_needsCustomerReportEntry)
            {
                try
                {
                    CreateCustomerReportEntry();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds one report section with three tables: settings, one deviation row per
        /// measurement, and overall figures. It hands the section to the report file handler.
        /// Unlike the record, the test result here is translated text rather than a key.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            var operatorsReportSection =
                new Section("RP1Test", Text.ExternalRepeatabilityTestTitle);
            ICustomerReportItem settingTable = TableBuilder.createTable(
                "RP1Test_Settings", Text.TestSettingsTitle, Text.Values);
            TableBuilder.addDataRowToTable((Table)settingTable, "", Text.TestWeightTitle,
                FormatWeight(ExternalRepeatTestSettings.TestWeight));
            TableBuilder.addDataRowToTable((Table)settingTable, "", Text.Tolerance,
                FormatWeight(ExternalRepeatTestSettings.Tolerance));
            operatorsReportSection.addChild(ref settingTable);

            ICustomerReportItem measureResTable = TableBuilder.createTable("RP1Test_MeasResults", Text.MeasurementResults, Text.Values);
            var measCounter = 0;
            foreach (var measurement in ExternalRepeatTestResult.ReadOnlyTestMeasurements)
            {
                // Deviations are numbered 1, 2, 3 in list order across all entries, pretests
                // included, so the number can differ from the entry's SampleId.
                TableBuilder.addDataRowToTable((Table)measureResTable, "", Text.Deviation + @" " + ++measCounter,
                    FormatWeight(((ExternalRepeatabilityBaseTestMeasurement)measurement).Deviation));
            }
            operatorsReportSection.addChild(ref measureResTable);

            ICustomerReportItem overallResTable = TableBuilder.createTable(
                "RP1Test_OAResults", Text.OverallResultsTitle, Text.Values);
            TableBuilder.addDataRowToTable((Table)overallResTable, "", Text.Mean, FormatWeight(ExternalRepeatTestResult.MeanDeviation));
            TableBuilder.addDataRowToTable((Table)overallResTable, "", Text.Min, FormatWeight(ExternalRepeatTestResult.MinDeviation));
            TableBuilder.addDataRowToTable((Table)overallResTable, "", Text.Max, FormatWeight(ExternalRepeatTestResult.MaxDeviation));
            TableBuilder.addDataRowToTable((Table)overallResTable, "", Text.StandardDeviation, FormatWeight(ExternalRepeatTestResult.StandardDeviation));
            TableBuilder.addDataRowToTable((Table)overallResTable, "", Text.Tolerance, FormatWeight(ExternalRepeatTestSettings.Tolerance));
            TableBuilder.addDataRowToTable((Table)overallResTable, "", Text.TestResult, LocalizationManager.Translate(EnumToTranslatableKey.GetKey(ExternalRepeatTestResult.TestResult)));
            operatorsReportSection.addChild(ref overallResTable);

            _customerReportFileHandler.AddDataToFile(operatorsReportSection);
        }
    }
}
