/*
 * Runs a balance repeatability test as a polled state machine, moving from settings confirmation
 * through zeroing, repeated load and unload cycles and finish, and then writing a record.
 * OnActivatedAsync checks whether the model is approved, attaches the result and timer handlers
 * and sets the first state. RunAsync then calls RunStateMachine every CycleTime until the state is
 * Finished or a Reset or Repeat request is pending. Public commands only store a request in
 * AsyncReq, and the next cycle reads and clears it. The stabilization timer's IsFinished event
 * calls TakeWeight, so the same request path drives automatic measurement.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    /// <summary>
    /// Weight windows are derived from the configured test weight times DeflectionFactor, and every
    /// state change goes through the State setter so that views get one notification per real
    /// change.
    /// </summary>
    public class RepeatabilityAbaBaseTestActivity : RepeatabilityBaseTestActivity
    {
        #region Members

        /// <summary>
        /// Shared by all instances and used only by CreateRecord to log failures while the record
        /// parts are built.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        /// <summary>
        /// Supplies the locally known approval flag, which OnActivatedAsync reads before asking the
        /// balance itself.
        /// </summary>
        private readonly IBalanceInfo _balanceInfo;
        /// <summary>
        /// Counts down the stabilization time while the test weight is on the pan; End stops it
        /// whenever the weight leaves the load window, a measurement is taken, Undo runs or the
        /// results are reset.
        /// </summary>
        protected readonly StabilizationTimer StabilizationTimer = new StabilizationTimer();

        /// <summary>
        /// Fraction of the test weight that sets the width of the zero, load and unload windows.
        /// </summary>
        protected const decimal DeflectionFactor = 0.1m;

        #endregion

        #region Constructor, Initialize

        /// <summary>
        /// Only balanceInfo and core are null-checked here; the other services go to the base
        /// constructor.
        /// </summary>
        public RepeatabilityAbaBaseTestActivity(IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, IBalanceInfo balanceInfo, ICore core,
            IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            if (balanceInfo == null)
                throw new ArgumentNullException("balanceInfo");
            if (core == null)
                throw new ArgumentNullException("core");

            _balanceInfo = balanceInfo;
            Core = core;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The specification is fetched through the connection, so initialization fails early
            // when the core is not connected.
            if (Core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            try
            {
                // Load corresponding repeatability specification between a approved and non-approved model
                RepAbaTestSettings.Specification = await TestSpecificationProvider.GetRepeatabilityAbaSpecification(cancellationToken);

                // Load repeatability limits
                RepAbaTestSettings.ResetToDefaults();
                // The settings were just reset to defaults, so the result starts empty with the
                // matching test weight, tolerance, unit and pretest and test counts.
                RepAbaTestResult.Reset(RepeatTestSettings.TestWeight, RepAbaTestSettings.ToleranceAba, RepeatTestSettings.MeasurementUnit,
                    RepAbaTestSettings.NumberOfPretestsRequested, RepAbaTestSettings.NumberOfTestsRequested);
            }
            catch (UnsupportedUnitException unsupportedUnitException)
            {
                // An unsupported unit is reported as an InvalidOperationException carrying a
                // user-facing text, with the original as the inner exception.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, unsupportedUnitException);
            }
        }
        /// <summary>
        /// Standard initialization is performed and the current activated mode is checked.
        /// All relevant events are connected.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Task</returns>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The balance is queried only when the local info says approved, and its answer then
            // replaces the local flag.
            IsApprovedModel = _balanceInfo.IsApprovedModel;
            if (IsApprovedModel)
            {
                try
                {
                    IsApprovedModel = await Balance.IsApprovedModel(cancellationToken);
                }
                catch (ConnectorException)
                {
                    // A busy connector does not throw: the activity goes straight to Finished with
                    // InstrumentBusy, and the setup below is skipped.
                    ErrorState = ErrorState.InstrumentBusy;
                    State = RepeatabilityState.Finished;
                }
                catch (Exception exception)
                {
                    // Any other failure is rethrown wrapped with the instruction text, so
                    // activation stops here.
                    throw new Exception(Text.InstrumentBusyInstruction, exception);
                }
            }

            // Handlers are attached and the state reset only on the normal path; in the busy path
            // the activity stays Finished.
            if (State != RepeatabilityState.Finished)
            {
                //Activate collected data
                RepeatTestResult.PropertyChanged += _testResult_PropertyChanged;
                StabilizationTimer.PropertyChanged += _stabilizationTimer_PropertyChanged;
                //Reset data
                PendingIssueProvider.ClearIssues();
                Result = ExecutorResult.NotAvailable;
                ErrorState = ErrorState.NoError;
                // The first state of the machine; RunAsync moves on from here when the run starts.
                State = RepeatabilityState.AwaitingSettingsConfirmation; //init to first state!
            }

            await base.OnActivatedAsync(cancellationToken);

            // These three conditions together match the busy path above when no result was set, so
            // completion is raised right after the base activation and no test runs.
            if (State == RepeatabilityState.Finished && Result == ExecutorResult.NotAvailable && ErrorState == ErrorState.InstrumentBusy)
            {
                RaiseCompleted();
            }
        }
        /// <summary>
        /// Acts only when the balance is in Service mode. The callback maps the mode manager's
        /// progress to activity states, so the view can tell whether the operator must switch by
        /// hand. Cancellation ends the activity as Canceled and Finished instead of propagating.
        /// </summary>
        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            if (await Balance.GetBalanceModeAsync(cancellationToken) == BalanceMode.Service)
            {
                try
                {
                    await BalanceModeManager.EnsureModeAsync(BalanceMode.User, configurationState =>
                    {
                        State = (configurationState == BalanceModeManagerState.AwaitingModeSwitch) ? RepeatabilityState.AwaitingApprovedModeSwitch : RepeatabilityState.ModeSwitching;
                    }, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    Result = ExecutorResult.Canceled;
                    State = RepeatabilityState.Finished;
                }
            }
        }
        /// <summary>
        /// heavy data will be cleared.
        /// </summary>
        protected override void ResetInternal()
        {
            // Same as PreResetInternal, but it also discards the settings, which PreResetInternal
            // keeps for a repeated run.
            PreResetInternal();
            RepeatTestSettings.ResetToDefaults();
        }
        protected override void PreResetInternal()
        {
            base.PreResetInternal();
            //reset all temporary data
            StabilizationTimer.End();
            // Empties the result using the current settings, so the next run keeps the same
            // weight, tolerance, unit and counts.
            RepAbaTestResult.Reset(RepeatTestSettings.TestWeight, RepAbaTestSettings.ToleranceAba, RepeatTestSettings.MeasurementUnit,
                RepAbaTestSettings.NumberOfPretestsRequested, RepAbaTestSettings.NumberOfTestsRequested);
        }
        /// <summary>
        /// State machine will be reseted to first state
        /// </summary>
        protected override void OnDeactivate()
        {
            //recalculation should not be necessary for last Testcase Weight, because every setting modification is forced involvevd reset.
            //But Case: reset will not be called otherwise the user has to recalculate all measurements in next activation.
            State = RepeatabilityState.AwaitingSettingsConfirmation;
        }
        /// <summary>
        /// Any change to the measurement list re-raises Result, so bindings on the overall result
        /// refresh after each measurement or undo.
        /// </summary>
        protected virtual void _testResult_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ReadOnlyTestMeasurements")
            {
                RaisePropertyChanged("Result");
            }
        }
        protected void _stabilizationTimer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Each countdown tick re-raises State, which also refreshes views bound to
                // StabilizationTimeCounter, because the timer has no notification of its own here.
                case "Counter":
                    RaisePropertyChanged("State");
                    break;
                // When the countdown ends, the timer acts like the operator pressing take weight.
                // TakeWeight throws unless the state is one of the two takeover states.
                case "IsFinished":
                    TakeWeight();
                    break;
            }
        }
        /// <summary>
        /// Finished or waiting for a mode switch means nothing to lose; modified settings always
        /// count. Otherwise only a non-empty first measurement counts as unsaved.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (State == RepeatabilityState.Finished || State == RepeatabilityState.AwaitingApprovedModeSwitch)
                {
                    return false;
                }
                if (RepeatTestSettings.HasModifications)
                {
                    return true;
                }
                if (!RepeatTestResult.ReadOnlyTestMeasurements.Any())
                {
                    return false;
                }
                // The cast relies on RepeatTestResult holding ABA measurements, which the lazy
                // property below ensures.
                RepeatabilityAbaTestMeasurement measurement = (RepeatabilityAbaTestMeasurement)RepeatTestResult.ReadOnlyTestMeasurements.First();
                return !measurement.IsEmpty;
            }
        }
        /// <summary>
        /// Here we handle the transititon from SettingsConfirmed tof AwaitingPanEmptyConfirmation.
        /// Transition of ModeState ModeSwitching to AwaitingPanEmptyConfirmation is done by base class.  
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Task</returns>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // The machine now waits in this state for the ConfirmSettings request.
            State = RepeatabilityState.SettingsConfirmed;
            try
            {
                // Reset and Repeat are checked here rather than in RunStateMachine, so a request
                // stored during the delay ends the loop with AsyncReq still set for the branch
                // below.
                while (State != RepeatabilityState.Finished && AsyncReq != AsyncRequest.Reset && AsyncReq != AsyncRequest.Repeat)
                {
                    await RunStateMachine(cancellationToken);
                    await Task.Delay(CycleTime, cancellationToken);
                }

                // A normal finish writes the record before Completed is raised, so listeners see a
                // finished record.
                if (State == RepeatabilityState.Finished)
                {
                    await CreateRecord(cancellationToken);
                    RaiseCompleted();
                }
                else
                { 
                    // Reset discards the settings as well. Repeat first writes a record of the
                    // finished run and keeps the settings. Both then clear the results and return
                    // to settings confirmation.
                    if (AsyncReq == AsyncRequest.Reset)
                    {
                        RepeatTestSettings.ResetToDefaults();
                    }
                    else if (AsyncReq == AsyncRequest.Repeat)
                    {
                        await CreateRecord(cancellationToken);
                    }
                    PreResetInternal();
                    State = RepeatabilityState.AwaitingSettingsConfirmation;
                }
            }
            catch (Exception exception)
            {
                // Any failure cancels the run, clears settings and results, stops the timer and
                // rethrows. InstrumentBusy is set only for exceptions other than cancellation and
                // connector errors.
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = RepeatabilityState.AwaitingSettingsConfirmation;
                StabilizationTimer.Cleanup();

                if (!(exception is OperationCanceledException || exception is ConnectorException))
                {
                    //MinWeigh error may be set in start status part
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }
        
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is read and cleared at once, so each command is handled in at most one
            // cycle; a request that does not fit the current state is dropped.
            AsyncRequest request = AsyncReq;
            AsyncReq = AsyncRequest.None;

            if (request == AsyncRequest.Undo)
            {
                // Undo runs before the weight is read, so the switch below works on the state that
                // Undo chose.
                RunStateMachine_Undo();
            }
           
            IWeightSample currentWeightSample = null;
            bool isInZeroRange = false;
            bool isInLoadRange = false;
            decimal? currentWeightTemperature = null;
            // In ReadyToFinish the balance is not read: the sample stays null and both range flags
            // stay false.
            if (State != RepeatabilityState.ReadyToFinish)
            {
                currentWeightSample = await WeightProvider.GetCurrentWeight(cancellationToken);
                try
                {
                    // The temperature is optional; when it cannot be read it stays null and is
                    // stored as null with the measurement.
                    currentWeightTemperature = await this.Balance.GetLoadCellTemperature(cancellationToken);
                }
                catch (NullReferenceException)
                {
                    //The webservice does not support this method
                }

                // Checks in order: a display unit other than None that differs from the test unit,
                // then a missing reading or a load range that is not Normal; only the third branch
                // computes the range flags.
                if (currentWeightSample.DisplayUnit != Unit.None && currentWeightSample.DisplayUnit != RepeatTestSettings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if (currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal)
                {
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;
                    if (currentWeightSample.Reading != null)
                    {
                        // Both windows use the test weight times DeflectionFactor: for a 200 g
                        // test weight, 20 g is the width given to IsInRange around 0 g and around
                        // 200 g.
                        isInZeroRange = currentWeightSample.Reading.IsInRange(Weight.Zero, new Weight((RepeatTestSettings.TestWeight.Gram * DeflectionFactor)));
                        isInLoadRange = currentWeightSample.Reading.IsInRange(RepeatTestSettings.TestWeight, new Weight((RepeatTestSettings.TestWeight.Gram * DeflectionFactor)));
                    }
                }
            }

            switch (State)
            {
                case RepeatabilityState.SettingsConfirmed:
                    // The result is rebuilt from the settings as confirmed, and the start status
                    // is captured for the record before zeroing is requested.
                    if (request == AsyncRequest.ConfirmSettings)
                    {
                        RepAbaTestResult.Reset(RepeatTestSettings.TestWeight, RepAbaTestSettings.ToleranceAba, RepeatTestSettings.MeasurementUnit,
                            RepAbaTestSettings.NumberOfPretestsRequested, RepAbaTestSettings.NumberOfTestsRequested);

                        await StartStatusRecord(cancellationToken);
                        State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    if (request == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // A separate token source lets Reset cancel only the zeroing;
                            // registering the outer token means cancelling the whole run also
                            // cancels it. Both are disposed once zeroing ends.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = RepeatabilityState.Zeroing;
                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }
                                State = RepeatabilityState.AwaitingEmptyStability;
                                // Opens the first measurement slot; each later slot is opened when
                                // the weight is unloaded.
                                RepAbaTestResult.SetNextMeasurement();
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector error fails the run and is rethrown, so RunAsync's
                            // handler resets the activity. Timeouts and cancellation below leave
                            // it in ReadyToFinish without throwing.
                            Result = ExecutorResult.Failed;
                            State = RepeatabilityState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            Result = ExecutorResult.Failed;
                            State = RepeatabilityState.ReadyToFinish;
                        }
                        catch (OperationCanceledException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = RepeatabilityState.ReadyToFinish;
                        }
                    }
                    break;
                
                case RepeatabilityState.AwaitingEmptyStability:
                    // The pan must read within the zero window and be stable before the operator
                    // is asked to load the weight.
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightLoad:
                    if (isInLoadRange)
                    {
                        // With auto start the countdown begins as soon as the weight is in the
                        // load window. Otherwise an operator TakeWeight first starts the countdown
                        // in the Request2 state, and the measurement follows when the countdown
                        // calls TakeWeight again.
                        if (RepAbaTestSettings.AutoStartSelection == EAutoStart.Active)
                        {
                            StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                            State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                        }
                        else
                        {
                            State = RepeatabilityState.AwaitingTestWeightTakeoverRequest2;
                        }
                    }
                    break;
                
                case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                    // Leaving the load window stops the countdown and returns to waiting for the
                    // load.
                    if (!isInLoadRange)
                    {
                        StabilizationTimer.End();
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    // The take weight request is checked on its own after the range check, so it
                    // is acted on in the same cycle.
                    if (request == AsyncRequest.TakeWeight)
                    {
                        State = RepeatabilityState.TakingMeasurement;
                    }
                    break;
                
                case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                    if (request == AsyncRequest.TakeWeight)
                    {
                        StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;
                
                case RepeatabilityState.TakingMeasurement:
                    StabilizationTimer.End();
                    // Stores the sample and temperature read at the start of this cycle, not a new
                    // reading.
                    RepAbaTestResult.SetMeasurement(currentWeightSample, currentWeightTemperature);
                    // Beep signal for user (the tone plays on Windows only)
                    if (OperatingSystem.IsWindows())
                    {
                        Console.Beep(1000, 500);
                    }
                    // The result decides whether more cycles are needed; if so, the operator must
                    // first unload.
                    State = RepAbaTestResult.IsMeasurementFinished() ? RepeatabilityState.ReadyToFinish : RepeatabilityState.AwaitingTestWeightUnload;
                    if (State == RepeatabilityState.ReadyToFinish)
                    {
                        // Passed and InTolerance map to Passed, Failed and OutOfTolerance to
                        // Failed; any other value leaves Result as it was.
                        switch (RepeatTestResult.TestResult)
                        {
                            case TestResult.Passed:
                                Result = ExecutorResult.Passed;
                                break;
                            case TestResult.Failed:
                                Result = ExecutorResult.Failed;
                                break;
                            case TestResult.InTolerance:
                                Result = ExecutorResult.Passed;
                                break;
                            case TestResult.OutOfTolerance:
                                Result = ExecutorResult.Failed;
                                break;
                        }
                    }
                    break;
                
                case RepeatabilityState.AwaitingTestWeightUnload:
                    // For a 200 g test weight the reading must fall to 200 − 20 = 180 g or below,
                    // so 179 g starts the next load. Any error state blocks the step.
                    if (ErrorState == ErrorState.NoError && currentWeightSample != null && currentWeightSample.Reading <= RepeatTestSettings.TestWeight - new Weight(RepeatTestSettings.TestWeight.Gram * DeflectionFactor))
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                        RepAbaTestResult.SetNextMeasurement();
                    }
                    break;
                
                case RepeatabilityState.ReadyToFinish:
                    // Only an explicit Finish request ends the run; RunAsync then writes the
                    // record.
                    if (request == AsyncRequest.Finish)
                    {
                        State = RepeatabilityState.Finished;
                    }
                    break;
            }
        }
        /// <summary>
        /// Stops the countdown and removes the last measurement if there is one. Zero finished
        /// measurements sends the test back to waiting for an empty, stable pan; otherwise it waits
        /// for an unload. The result is cleared because the run is open again.
        /// </summary>
        public virtual void RunStateMachine_Undo()
        {
            StabilizationTimer.End();

            if (RepeatTestResult.ReadOnlyTestMeasurements.Any())
            {
                RepeatTestResult.Undo();
                State = RepAbaTestResult.NumberOfIndividualMeasurementsFinished == 0
                    ? RepeatabilityState.AwaitingEmptyStability
                    : RepeatabilityState.AwaitingTestWeightUnload;
                Result = ExecutorResult.NotAvailable;
            }
        }

        #endregion

        #region Properties, Indexers

        /// <summary>
        /// Set once in the constructor; only its CoreState is read here.
        /// </summary>
        protected readonly ICore Core;
        /// <summary>
        /// Set during activation from local info and, when that says approved, from the balance.
        /// </summary>
        protected bool IsApprovedModel;

        public override string Name
        {
            get { return Text.RepeatabilityABAextMCTestTitle; }
        }
        public override RepeatabilityBaseSettings RepeatTestSettings
        {
            get
            {
                // Created lazily as the ABA type; the casting RepAba properties below depend on
                // this.
                return ActivityTestSettings ?? (ActivityTestSettings = new RepeatabilityAbaTestSettings());
            }
        }
        public override RepeatabilityBaseTestResult RepeatTestResult
        {
            get
            {
                return ActivityTestResult ?? (ActivityTestResult = new RepeatabilityAbaTestResult());
            }
        }
        public RepeatabilityAbaTestSettings RepAbaTestSettings
        {
            get { return (RepeatabilityAbaTestSettings)RepeatTestSettings; }
        }
        public RepeatabilityAbaTestResult RepAbaTestResult
        {
            get { return (RepeatabilityAbaTestResult)RepeatTestResult; }
        }
        /// <summary>
        /// Raises State only on a real change, so polling cycles that keep the same state send no
        /// notifications.
        /// </summary>
        public override RepeatabilityState State
        {
            get
            {
                return StateOfActivity;
            }
            set
            {
                if (value == StateOfActivity)
                {
                    return;
                }
                StateOfActivity = value;
                RaisePropertyChanged("State");
            }
        }
        /// <summary>
        /// Has no notification of its own; timer ticks re-raise State instead.
        /// </summary>
        public int StabilizationTimeCounter
        {
            get { return StabilizationTimer.Counter; }
        }

        #endregion

        #region Methods

        #region Method - Command

        public void ResetSettingsToDefault()
        {
            RepeatTestSettings.ResetToDefaults();
        }

        /// <summary>
        /// Commands only store a request; a second command before the next cycle overwrites the
        /// first.
        /// </summary>
        public void ConfirmSettings()
        {
            AsyncReq = AsyncRequest.ConfirmSettings;
        }

        /// <summary>
        /// Undo is allowed only after settings are confirmed and at least one individual
        /// measurement has finished.
        /// </summary>
        public virtual bool CanUndo()
        {
            if (State == RepeatabilityState.AwaitingSettingsConfirmation)
            {
                return false;
            }
            if (RepAbaTestResult.NumberOfIndividualMeasurementsFinished < 1)
            {
                return false;
            }
            return true;
        }

        public void Undo()
        {
            AsyncReq = AsyncRequest.Undo;
        } 
        /// <summary>
        /// Valid only while a take weight is awaited, whether the call comes from the operator or
        /// from the timer.
        /// </summary>
        public override void TakeWeight()
        {
            if (State != RepeatabilityState.AwaitingTestWeightTakeoverRequest && State != RepeatabilityState.AwaitingTestWeightTakeoverRequest2)
            {
                throw new InvalidOperationException();
            }
            AsyncReq = AsyncRequest.TakeWeight;
        }
        /// <summary>
        /// When idle the reset happens at once. During a run, any zeroing in progress is cancelled
        /// and the reset is queued for RunAsync. An exception from cancelling is ignored, so the
        /// request is still stored.
        /// </summary>
        public override void Reset()
        {
            if (State == RepeatabilityState.AwaitingSettingsConfirmation)
            {
                ResetInternal();
            }
            else
            {
                try
                {
                    SubTaskCancellationToken?.Cancel();
                }
                catch (Exception)
                {
                }

                AsyncReq = AsyncRequest.Reset;
            }
        }
        /// <summary>
        /// Queues a new run with the same settings; RunAsync writes the current run's record first.
        /// </summary>
        public override void Repeat()
        {
            if (State != RepeatabilityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            AsyncReq = AsyncRequest.Repeat;
        }
        /// <summary>
        /// Valid only in ReadyToFinish; the timer is cleaned up right away, while RunAsync
        /// completes the state change.
        /// </summary>
        public override void Finish()
        {
            if (State != RepeatabilityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            AsyncReq = AsyncRequest.Finish;
            StabilizationTimer.Cleanup();
        }

        #endregion

        #region Method - Record

        /// <summary>
        /// Builds the record from the start statuses captured at settings confirmation and end
        /// statuses read now. Any failure while building is logged, and FinishRecord is still
        /// called.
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
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
            RecordService.FinishRecord(null);
        }

        #endregion

        #endregion
    }
}
