/*
 * Runs an ABA repeatability test in which the balance's own built-in weights are loaded and
 * unloaded, rather than a weight placed by the user. Activation switches the balance to service
 * mode and reads how many internal weights exist. RunAsync then calls RunStateMachine once per
 * CycleTime; each cycle takes a weight sample and a cell temperature, derives ErrorState and range
 * flags, and moves State. AsyncReq, set by user actions, is read and cleared once per cycle.
 * Readings go into the last entry of SeriesResultsList, with one result object per series, and
 * when the run ends a record and an optional customer report section are written.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Converter;
using ILogger = PRIRONOR.Lars3.Logging.ILogger;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using Title = PRIRONOR.Lars3.Record.Title;
using ReportHelper = PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.Internal
{
    /// <summary>
    /// Adds built-in weight handling and multi-series results to the ABA base activity; the virtual
    /// overload and no-valid-weight hooks let derived classes change how those interruptions are
    /// handled.
    /// </summary>
    public abstract class InternalRepeatabilityAbaBaseTestActivity : RepeatabilityAbaBaseTestActivity
    {
        // ---------------------------------------------
        // members / properties
        // ---------------------------------------------

        private readonly IBuiltInWeights _builtInWeights;

        /// <summary>
        /// Holds one result per series in creation order. Series numbers come from Count + 1 when
        /// an entry is created, so they run 1, 2, 3. The list is observable so bound views see
        /// series being added or cleared.
        /// </summary>
        public ObservableCollection<InternalRepeatabilityAbaTestResult> SeriesResultsList =
            new ObservableCollection<InternalRepeatabilityAbaTestResult>();

        /// <summary>
        /// Remembers the state to return to after a no-valid-weight pause. Only the
        /// AwaitingTestWeightTakeoverRequest case writes it, so the pause always resumes there.
        /// </summary>
        private RepeatabilityState _currentStateDuringOverload;

        public override string Name
        {
            get { return Properties.Text.RepeatabilityABAintMCTestTitle; }
        }

        public override RepeatabilityBaseSettings RepeatTestSettings
        {
            get
            {
                // The settings are created lazily on the first read and stored in
                // ActivityTestSettings, so every later read returns that same instance until
                // something else assigns the field.
                return ActivityTestSettings ??
                       (ActivityTestSettings = new InternalRepeatabilityAbaTestSettings());
            }
        }

        /// <summary>
        ///     AbaTest Settings for
        /// </summary>
        public InternalRepeatabilityAbaBaseTestSettings IntAbaTestSettings
        {
            // A direct cast, so an InvalidCastException follows if ActivityTestSettings holds a
            // settings object that does not derive from InternalRepeatabilityAbaBaseTestSettings.
            get { return (InternalRepeatabilityAbaBaseTestSettings) RepeatTestSettings; }
        }

        public override RepeatabilityBaseTestResult RepeatTestResult
        {
            get
            {
                // Keeps the list from ever being empty when read through this property. For
                // example, right after a Clear the first read creates series 1 and returns it.
                if (SeriesResultsList.Count == 0)
                {
                    SeriesResultsList.Add(CreateNewInternalRepeatabilityAbaTestResult());
                }

                // Always the newest series, so measurements and error marks made through this
                // property land on the series currently running.
                return SeriesResultsList.Last();
            }
        }

        public int NumberOfBalanceInternalWeights
        {
            // The value lives in the settings object rather than a field, so it goes wherever
            // those settings go.
            get { return IntAbaTestSettings.NumberOfBalanceInternalWeights; }
            protected set
            {
                // Writing an unchanged value raises no change notification.
                if (value == IntAbaTestSettings.NumberOfBalanceInternalWeights)
                {
                    return;
                }

                IntAbaTestSettings.NumberOfBalanceInternalWeights = value;
                RaisePropertyChanged();
            }
        }

        // ---------------------------------------------
        // contructor
        // ---------------------------------------------

        /// <summary>
        ///     Hand in all needed services and objects
        /// </summary>
        /// <param name="recordService">Record service</param>
        /// <param name="balance">Balance object</param>
        /// <param name="balanceInfo">Balance info object</param>
        /// <param name="balanceModeManager">modeManager</param>
        /// <param name="core">Core instance</param>
        /// <param name="weightProvider">WeightProvider</param>
        /// <param name="testSpecificationProvider"></param>
        /// <param name="builtInWeights">builtInWeights</param>
        /// <param name="customerReportFileHandler"></param>
        public InternalRepeatabilityAbaBaseTestActivity(IRecordService recordService,
            IBalance balance,
            IBalanceModeManager balanceModeManager,
            IBalanceInfo balanceInfo,
            ICore core,
            IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider,
            IBuiltInWeights builtInWeights,
            ICustomerReportFileHandler customerReportFileHandler = null)
            : base(recordService, balance, balanceModeManager, balanceInfo, core, weightProvider,
                testSpecificationProvider)
        {
            // A missing built-in weight service is rejected at construction, because loading,
            // unloading and the final cleanup all depend on it.
            if (builtInWeights == null)
            {
                throw new ArgumentNullException("builtInWeights");
            }

            _builtInWeights = builtInWeights;

            // The customer report is written only when a handler was supplied; the flag and the
            // handler are fixed for the life of the activity.
            _needsCustomerReportEntry = customerReportFileHandler != null;
            _customerReportFileHandler = customerReportFileHandler;
        }

        /// <summary>
        ///     Load the correct balance mode, this can ask customer questions and leave the test.
        ///     After successful execution of this method the state is <see cref="RepeatabilityState.AwaitingSettingsConfirmation" />
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The base activation runs first, and the State it leaves decides whether a mode
            // switch is attempted here.
            await base.OnActivatedAsync(cancellationToken);

            // Only approved models switch modes, and a test that is already Finished is left
            // untouched.
            if ((IsApprovedModel) && (State != RepeatabilityState.Finished))
            {
                try
                {
                    await SwitchBalanceMode(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // A canceled mode switch is turned into a Canceled result and a Finished state
                    // instead of being propagated to the caller.
                    Result = ExecutorResult.Canceled;
                    State = RepeatabilityState.Finished;
                }
            }

            // The state is moved on and the weight count is queried only when the test was not
            // finished above, so a canceled mode switch keeps Finished.
            if (State != RepeatabilityState.Finished)
            {
                // The settings prompt is shown before the weight count is read, so the count may
                // arrive while the user is already looking at the settings.
                State = RepeatabilityState.AwaitingSettingsConfirmation;
                // LoadInternalWeight depends on this count: with exactly 1 weight it always loads
                // all, and with any other count it follows the user's selection.
                NumberOfBalanceInternalWeights = await _builtInWeights.GetNumberOfWeights(cancellationToken);
            }
        }

        /// <summary>
        ///     Load the correct balance mode, this can ask customer questions and leave the test.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            // The callback maps each mode-manager state onto an activity state so the UI shows the
            // right prompt. AwaitingExecution becomes a stable-switch confirmation, and any other
            // reported state becomes the mode-switch error prompt.
            await BalanceModeManager.EnsureModeAsync(BalanceMode.Service, state =>
            {
                State = state == BalanceModeManagerState.AwaitingExecution
                    ? RepeatabilityState.AwaitingStableBalanceModeSwitcherConfirmation
                    : RepeatabilityState.AwaitingBalanceModeSwitcherError;
            }, cancellationToken);
        }

        /// <summary>
        /// Called from the synchronous Reset, so it returns to the caller at the first await. It
        /// uses the activity-wide token source rather than a run token, and any exception from
        /// unloading is discarded, so the caller never sees whether the weight came off.
        /// </summary>
        private async void ResetInternalAndUnloadInternalWeight()
        {
            ResetInternal();
            try
            {
                await UnloadInternalWeight(CancellationTokenSource.Token);
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Runs the RepeatabilityABAintMcTest
        ///     <remarks />
        ///     Do not call this function directly. It is called when the <see cref="RunActivity(CancellationToken)" /> is called.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Starting in SettingsConfirmed means the first cycles do nothing until a
            // ConfirmSettings request arrives.
            State = RepeatabilityState.SettingsConfirmed;

            try
            {
                // The loop stops when the test is Finished or a Reset or Repeat request is
                // pending. Both are checked here before RunStateMachine can clear AsyncReq, so a
                // request set during the delay ends the loop instead of being consumed.
                while (State != RepeatabilityState.Finished &&
                       (AsyncReq != AsyncRequest.Reset && AsyncReq != AsyncRequest.Repeat))
                {
                    await RunStateMachine(cancellationToken);
                    // The delay also watches the token, so a cancellation during the pause throws
                    // OperationCanceledException into the catch below.
                    await Task.Delay(CycleTime, cancellationToken);
                }

                if (State == RepeatabilityState.Finished)
                {
                    // The record is written before Completed is raised, so listeners see a run
                    // whose record already exists.
                    await CreateRecord(cancellationToken);
                    RaiseCompleted();
                }
                else
                {
                    // Reset discards the run and restores default settings without a record, while
                    // Repeat keeps the settings and records the data gathered so far.
                    if (AsyncReq == AsyncRequest.Reset)
                    {
                        State = RepeatabilityState.FinishedForReset;
                        RepeatTestSettings.ResetToDefaults();
                    }
                    else if (AsyncReq == AsyncRequest.Repeat)
                    {
                        await CreateRecord(cancellationToken);
                    }

                    // The series list is reseeded, the weight is removed using the activity-wide
                    // token, and the state returns to the settings prompt so the activity can be
                    // run again.
                    PreResetInternal();
                    await UnloadInternalWeight(CancellationTokenSource.Token);
                    State = RepeatabilityState.AwaitingSettingsConfirmation;
                }
            }
            catch (Exception e)
            {
                // Any failure marks the run Canceled, clears it and returns to the settings prompt
                // before rethrowing. Cancellations and connector errors keep their own ErrorState;
                // any other exception shows InstrumentBusy.
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = RepeatabilityState.AwaitingSettingsConfirmation;

                if (!(e is OperationCanceledException) && !(e is Connector.ConnectorException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }

                throw;
            }
            finally
            {
                // This cleanup runs after success, a request and a failure alike, but only while
                // the core is connected. It applies no weight to lift every internal weight and
                // passes CancellationToken.None so a canceled run cannot stop the unload; errors
                // here are ignored so they do not hide the original exception.
                if (Core.CoreState == CoreState.Connected)
                {
                    try
                    {
                        await _builtInWeights.ApplyWeight(CancellationToken.None, BuiltInWeight.None);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        ///     This is the state machine
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // Taking a snapshot and clearing it means each request is seen by exactly one cycle; a
            // request the current state does not accept is dropped.
            AsyncRequest asyncRequest = AsyncReq;
            AsyncReq = AsyncRequest.None;
            
            if (asyncRequest == AsyncRequest.Undo)
            {
                // Undo is handled before the sample is read, and the switch below then works on
                // whatever state Undo left.
                RunStateMachine_Undo();
            }

            IWeightSample currentWeightSample = null;
            var isInZeroRange = false;
            var isInUnloadRange = false;
            var loadRange = LoadRange.IsNotAvailable;
            decimal? balanceCellTemperature = null;

            // In ReadyToFinish no sample is read, so currentWeightSample stays null; the
            // ReadyToFinish case does not use it.
            if (State != RepeatabilityState.ReadyToFinish)
            {
                currentWeightSample = await WeightProvider.GetCurrentWeight(cancellationToken);
                loadRange = currentWeightSample.LoadRange;
                balanceCellTemperature = await Balance.GetLoadCellTemperature(cancellationToken);

                // A display unit of None passes the unit check. A unit mismatch takes priority
                // over an invalid reading, and only a sample with neither problem clears
                // ErrorState.
                if ((currentWeightSample.DisplayUnit != Unit.None) &&
                    (currentWeightSample.DisplayUnit != RepeatTestSettings.MeasurementUnit))
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if ((currentWeightSample.Reading == null) || (currentWeightSample.LoadRange != LoadRange.Normal))
                {
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;

                    if (currentWeightSample.Reading != null)
                    {
                        // The zero window runs from zero to the test weight times
                        // DeflectionFactor. With a 100 g test weight and a factor of 0.05, for
                        // example, it is 0 g to 5 g.
                        isInZeroRange = currentWeightSample.Reading.IsInRange(Weight.Zero,
                            new Weight(RepeatTestSettings.TestWeight.Gram * DeflectionFactor));
                        // The unload check is a strict less-than against UnloadRange. Both flags
                        // stay false whenever ErrorState is not NoError, so states that depend on
                        // them keep waiting.
                        isInUnloadRange = currentWeightSample.Reading < IntAbaTestSettings.UnloadRange;
                    }
                }
            }


            switch (State)
            {
                // ----------------------------------------------------------
                // State: SettingsConfirmed
                // The user has confirmed the activity settings.
                // ----------------------------------------------------------
                case RepeatabilityState.SettingsConfirmed:
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        // The series result is prepared with the confirmed weight, tolerance, unit
                        // and cycle counts before the start status is captured and the empty pan
                        // is requested.
                        RepAbaTestResult.Reset(RepeatTestSettings.TestWeight, IntAbaTestSettings.ToleranceAba,
                            RepeatTestSettings.MeasurementUnit, IntAbaTestSettings.NumberOfPretestsRequested,
                            IntAbaTestSettings.NumberOfTestsRequested);
                        await StartStatusRecord(cancellationToken);

                        State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingPanEmptyConfirmation
                // The activity has sent the user an info that he should
                // make sure that the pan is empty and the balance door is closed.
                // User has to confirm that he has checked this.
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    if (asyncRequest == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // A fresh sub-task source is created for each zeroing. Registering it
                            // on the run token forwards a run cancellation to the zeroing call,
                            // and the registration is disposed before the source.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = RepeatabilityState.Zeroing;
                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }

                                State = RepeatabilityState.AwaitingEmptyStability;

                                // Moves the result to its next measurement slot before the empty
                                // reading is awaited.
                                RepAbaTestResult.SetNextMeasurement();
                                // Leaves the switch from inside the using block, so the sub-task
                                // source is disposed on this path as well.
                                break;
                            }
                        }
                        catch (Connector.ConnectorException)
                        {
                            // exeption signals that we are in a serious error state and the pgm must close
                            ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetTimeoutError();
                            // This error is rethrown, so RunAsync's catch then runs and sets
                            // Result to Canceled and State to AwaitingSettingsConfirmation over
                            // the values set here.
                            Result = ExecutorResult.Timeout;
                            State = RepeatabilityState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetTimeoutError();
                            // A zeroing timeout is not rethrown: the series is marked, and the
                            // test waits in ReadyToFinish for the user's Finish request.
                            Result = ExecutorResult.Timeout;
                            State = RepeatabilityState.ReadyToFinish;
                        }
                        catch (OperationCanceledException)
                        {
                            ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetCanceledError();
                            Result = ExecutorResult.Canceled;
                            State = RepeatabilityState.ReadyToFinish;
                        }
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingEmptyStability
                // Wait for balance to be in zero/unload conditions and stable.
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingEmptyStability:
                    // Both conditions are needed: a stable reading outside the zero window, or an
                    // unstable one inside it, keeps the test waiting.
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        State = RepeatabilityState.AwaitingInternalWeightLoad;
                    }

                    break;

                case RepeatabilityState.AwaitingInternalWeightLoad:
                    // The weight is loaded only from a clean reading. Any error keeps the test in
                    // this state and retries on the next cycle.
                    if (ErrorState == ErrorState.NoError)
                    {
                        await LoadInternalWeight(cancellationToken);
                        State = RepeatabilityState.AwaitingInternalWeightLoaded;
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingInternalWeightLoaded
                // Wait until internal weight has been loaded and the weight 
                // value is stable and redy for the measurement.
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingInternalWeightLoaded:
                    if (ErrorState == ErrorState.NoError || ErrorState == ErrorState.NoValidWeight)
                    {
                        // An overload while the weight settles leads to the overload handling;
                        // otherwise the auto-start setting chooses the next step.
                        if (loadRange == LoadRange.Overload)
                        {
                            State = RepeatabilityState.InternalWeightLoadOverload;

                        }

                        else
                        {
                            if (IntAbaTestSettings.AutoStartSelection == EAutoStart.Active)
                            {
                                // On the auto-start path the stabilization countdown starts as
                                // soon as the weight is in place.
                                StabilizationTimer.Initialize(IntAbaTestSettings.StabilizationTime, 1000);
                                State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                            }

                            else
                            {
                                // On the manual path the countdown is not started until the user
                                // asks to take the weight.
                                State = RepeatabilityState.AwaitingTestWeightTakeoverRequest2;
                            }
                        }
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingTestWeightTakeoverRequest
                // Internal weight is present on the balance, and AutoStart is active.
                // The stabilization time countdown is running. If the stabilization
                // time is over, starts the measurement. !
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                    // A reading that becomes invalid pauses the countdown and saves this state, so
                    // the test can come back here once readings recover.
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        StabilizationTimer.Stop();
                        _currentStateDuringOverload = State;
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        State = RepeatabilityState.TakingMeasurement;
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingTestWeightTakeoverRequest2
                // Internal weight is present on the balance, and AutoStart is inactive.
                // Wait until user has confirmed the takeover.
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // With auto start off, the first TakeWeight starts the countdown and moves
                        // to the auto-start state, where a second TakeWeight takes the reading.
                        StabilizationTimer.Initialize(IntAbaTestSettings.StabilizationTime, 1000);
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;

                case RepeatabilityState.TakingMeasurement:
                    // The countdown is ended first, and the sample read at the top of this cycle
                    // is stored with its cell temperature.
                    StabilizationTimer.End();
                    RepAbaTestResult.SetMeasurement(currentWeightSample, balanceCellTemperature);

                    // The run ends only when the current series is complete and the list already
                    // holds NumberOfSeries entries. With 3 series, series 1 and 2 end by unloading
                    // and adding the next series, and series 3 ends the run. The run passes only
                    // if every series passed.
                    if (RepAbaTestResult.IsMeasurementFinished() && (SeriesResultsList.Count == IntAbaTestSettings.NumberOfSeries))
                    {
                        if (SeriesResultsList.All(x => x.ExecutorResult == ExecutorResult.Passed))
                        {
                            Result = ExecutorResult.Passed;
                        }
                        else
                        {
                            Result = ExecutorResult.Failed;
                        }

                        State =  RepeatabilityState.ReadyToFinish;
                    }
                    else
                    {
                        State = RepeatabilityState.AwaitingInternalWeightUnload;
                    }

                    // A new series is added after the state is chosen, so the next measurement
                    // goes to a fresh last entry; once the count is reached, no further series is
                    // added.
                    if (RepAbaTestResult.IsMeasurementFinished())
                    {
                        if (SeriesResultsList.Count < IntAbaTestSettings.NumberOfSeries)
                        {
                            SeriesResultsList.Add(CreateNewInternalRepeatabilityAbaTestResult());
                        }
                    }
                    break;

                // ----------------------------------------------------------
                // State: InternalWeightLoadOverload
                // Overload state while placing the internal weight
                // ----------------------------------------------------------
                case RepeatabilityState.InternalWeightLoadOverload:
                    // An overload while exactly one measurement is stored calls the first-sample
                    // hook. Otherwise a return to the normal range resumes, and any other reading
                    // keeps waiting.
                    if (RepeatTestResult.ReadOnlyTestMeasurements.Count == 1 &&
                        loadRange == LoadRange.Overload)
                    {
                        FirstSampleWeighingOverloadHandler();
                    }

                    else if (loadRange == LoadRange.Normal)
                    {
                        ContinueToAwaitingInternalWeightLoaded();
                    }
                    break;

                // ----------------------------------------------------------
                // State: InternalWeightUnloadOverload
                // Overload state while unloading the internal weight
                // after measurement.
                // ----------------------------------------------------------
                case RepeatabilityState.InternalWeightUnloadOverload:
                    // After an unload overload clears, the countdown is resumed or restarted, and
                    // the flow goes back to AwaitingInternalWeightLoaded, the same path as
                    // ContinueToAwaitingInternalWeightLoaded.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (loadRange == LoadRange.Normal)
                        {
                            // A countdown that has not finished is resumed; a finished one is
                            // restarted with the full stabilization time.
                            if (!StabilizationTimer.IsFinished) 
                            {
                                StabilizationTimer.Start();
                            }
                            else
                            {
                                StabilizationTimer.Initialize(IntAbaTestSettings.StabilizationTime, 1000);
                            }
                            State = RepeatabilityState.AwaitingInternalWeightLoaded;
                        }
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingInternalWeightUnload
                // Remove the internal weight after measurement
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingInternalWeightUnload:
                    if (ErrorState == ErrorState.NoError)
                    {
                        // The weight is removed only from a clean reading, so an error delays the
                        // unload until readings recover.
                        await UnloadInternalWeight(cancellationToken);
                        State = RepeatabilityState.AwaitingInternalWeightUnloaded;
                    }
                    break;

                // ----------------------------------------------------------
                // State: AwaitingInternalWeightUnloaded
                // Wait if the internal weight has been removed and
                // the balance is in the unload range. Either for repeating
                // or finish the measurement.
                // ----------------------------------------------------------
                case RepeatabilityState.AwaitingInternalWeightUnloaded:
                    if (ErrorState == ErrorState.NoError)
                    {
                        // Leaving the normal range while unloading leads to overload handling.
                        // Otherwise the next load waits until the reading drops below UnloadRange,
                        // which closes one A-B-A cycle.
                        if (loadRange != LoadRange.Normal)
                        {
                            State = RepeatabilityState.InternalWeightUnloadOverload;
                        }
                        else if (isInUnloadRange)
                        {
                            State = RepeatabilityState.AwaitingInternalWeightLoad;
                            // Moves the result to the next measurement slot before the next load.
                            RepAbaTestResult.SetNextMeasurement();
                        }
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight:
                    // Handled by a virtual method so derived activities can change the recovery.
                    HandleAwaitingTestWeightTakeoverRequestNoValidWeight(loadRange);
                    break;

                // ----------------------------------------------------------
                // State: ReadyToFinish
                // State showing between the stop in the center of a test 
                // and the end of it
                // The test with the gathered data will be displayed for the 
                // user and closed after his confirmation.
                // ----------------------------------------------------------
                case RepeatabilityState.ReadyToFinish:
                    // the user has confirmed the test result
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        // Finished ends RunAsync's loop, which then writes the record and raises
                        // Completed.
                        State = RepeatabilityState.Finished;
                    }
                    break;
            }
        }

        /// <summary>
        /// By default an overload on the first sample ends the test as failed.
        /// </summary>
        protected virtual void FirstSampleWeighingOverloadHandler()
        {
            SetInternalOverloadError();
        }

        protected virtual void SetInternalOverloadError()
        {
            // Shows the overload error, marks the current series failed and waits in ReadyToFinish
            // until the user confirms.
            ErrorState = ErrorState.InternalWeightOverload;
            ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetFailedError();
            Result = ExecutorResult.Failed;
            State = RepeatabilityState.ReadyToFinish;
        }

        protected virtual void ContinueToAwaitingInternalWeightLoaded()
        {
            // Resumes an unfinished countdown, or restarts a finished one at the full
            // stabilization time.
            if (!StabilizationTimer.IsFinished)
            {
                StabilizationTimer.Start();
            }
            else
            {
                StabilizationTimer.Initialize(IntAbaTestSettings.StabilizationTime, 1000);
            }

            State = RepeatabilityState.AwaitingInternalWeightLoaded;
        }

        protected virtual void HandleAwaitingTestWeightTakeoverRequestNoValidWeight(LoadRange loadRange)
        {
            // Nothing happens until a clean reading arrives. A counter above zero means the
            // countdown was interrupted before it ran out, so it is restarted at full length; at
            // zero it is left as it is.
            if (ErrorState == ErrorState.NoError)
            {
                if (StabilizationTimer.Counter > 0)
                {
                    StabilizationTimer.Initialize(IntAbaTestSettings.StabilizationTime, 1000);
                }

                // Resumes the state saved when the reading became invalid.
                State = _currentStateDuringOverload;
            }
        }

        //Loads the internal weights
        //Loads one or two Weights depending on the number of internal weights the balance has. 
        //Loads one or both weights depending on the selection of either 1st, 2nd or Both.

        private async Task LoadInternalWeight(CancellationToken cancellationToken)
        {
            // None is the default, so a selection value not listed below applies no weight.
            BuiltInWeight builtInWeight = BuiltInWeight.None;
            // A balance with exactly one internal weight always loads all of them. Any other
            // count, including zero, goes by the user's selection.
            if (NumberOfBalanceInternalWeights == 1)
            {
                builtInWeight = BuiltInWeight.All;
            }
            else
            {
                switch (IntAbaTestSettings.InternalWeightsSelection)
                {
                    case EInternalWeightsSelection.Weight1:
                        builtInWeight = BuiltInWeight.First;
                        break;

                    case EInternalWeightsSelection.Weight2:
                        builtInWeight = BuiltInWeight.Second;
                        break;

                    case EInternalWeightsSelection.WeightBoth:
                        builtInWeight = BuiltInWeight.All;
                        break;
                }
            }

            await ApplyInternalWeight(cancellationToken, builtInWeight);
        }

        private async Task UnloadInternalWeight(CancellationToken cancellationToken)
        {
            // Unloading means applying no weight, so the same error handling covers both
            // directions.
            await ApplyInternalWeight(cancellationToken, BuiltInWeight.None);
        }

        private async Task ApplyInternalWeight(CancellationToken cancellationToken, BuiltInWeight builtInWeight)
        {
            try
            {
                // Uses the same linked-cancellation pattern as zeroing; the return inside the
                // using disposes the registration and the source on success.
                using (SubTaskCancellationToken = new CancellationTokenSource())
                {
                    using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                    {
                        await _builtInWeights.ApplyWeight(SubTaskCancellationToken.Token, builtInWeight);
                    }
                    return;
                }
            }
            catch (Connector.ConnectorException)
            {
                // exeption signals that we are in a serious error state and the pgm must close
                ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetTimeoutError();
                // Every branch sets a final Result, moves to ReadyToFinish and rethrows, so
                // RunAsync's catch always runs after a failed weight change.
                Result = ExecutorResult.Timeout;
                State = RepeatabilityState.ReadyToFinish;
                throw;
            }
            catch (OperationCanceledException)
            {
                // A cancellation and any other error both show ZeroFailed, but they mark the
                // series differently, as canceled or as failed.
                ErrorState = ErrorState.ZeroFailed;
                ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetCanceledError();
                Result = ExecutorResult.Canceled;
                State = RepeatabilityState.ReadyToFinish;
                throw;
            }
            catch (Exception)
            {
                ErrorState = ErrorState.ZeroFailed;
                ((InternalRepeatabilityAbaTestResult) RepeatTestResult).SetFailedError();
                Result = ExecutorResult.Failed;
                State = RepeatabilityState.ReadyToFinish;
                throw;
            }
        }

        /// <summary>
        ///     User has confirmed the internal weight overload.
        /// </summary>
        public void ConfirmInternalWeightOverload()
        {
            // Like other requests, it is read and cleared at the start of the next RunStateMachine
            // cycle.
            AsyncReq = AsyncRequest.ConfirmInternalWeightOverload;
        }

        /// <summary>
        ///     Resets the module to its initial state.
        ///     Remove the internal weight when weight is placed and
        ///     test status is <see cref="RepeatabilityState.AwaitingSettingsConfirmation" />
        /// </summary>
        public override void Reset()
        {
            // While idle at the settings prompt, the reset also lifts any loaded weight, without
            // waiting; in any other state the base reset is used.
            if (State == RepeatabilityState.AwaitingSettingsConfirmation)
            {
                ResetInternalAndUnloadInternalWeight();
            }
            else
            {
                base.Reset();
            }
        }

        protected override void PreResetInternal()
        {
            // The list is cleared and reseeded with a new series 1 (Count 0 + 1) before the base
            // reset, so RepeatTestResult points at a clean series.
            SeriesResultsList.Clear();
            SeriesResultsList.Add(CreateNewInternalRepeatabilityAbaTestResult());
            base.PreResetInternal();
        }

        // ---------------------------------------------
        // record
        // ---------------------------------------------

        protected override async Task CreateRecord(CancellationToken cancellationToken)
        {
            // build record structure
            try
            {
                // The record is named after the runtime type, so each derived activity gets its
                // own record name.
                RecordService.StartRecord(GetType().FullName);
                RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

                // start conditions
                RecordService.AppendPart(BalanceStartStatus);
                RecordService.AppendPart(AdjustmentStartStatus);
                // The end status is read from the balance while the record is built, so it
                // reflects the balance after the unload.
                RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
                RecordService.AppendPart(
                    await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

                // record testResult data
                var testResult = new FormattedResult();
                testResult.AppendTitle(new Title {Key = "Balance:TestSettingsTitle"});
                // The weight selection is stored as a translation key, not as display text.
                testResult.AppendParameter(new TranslatableParameter
                { Key = "Balance:InternalWeights", Value = EnumToTranslatableKey.GetKey(IntAbaTestSettings.InternalWeightsSelection)});
                testResult.AppendParameter(new Parameter
                {
                    Key = "Balance:Tolerance",
                    Value = FormatWeight(IntAbaTestSettings.ToleranceAba)
                });
                testResult.AppendParameter(new Parameter
                {
                    Key = "Balance:StabilizationTime",
                    Value = IntAbaTestSettings.StabilizationTime + " " + Properties.Text.SecondUnit
                });
                // Pretest cycles appear here as the number of ABA cycles not reported.
                testResult.AppendParameter(new Parameter
                {
                    Key = "Balance:NoOfNonReportedABAcycles",
                    Value = IntAbaTestSettings.NumberOfPretestsRequested.ToString()
                });
                testResult.AppendParameter(new Parameter
                {
                    Key = "Balance:NumberOfABAcycles",
                    Value = IntAbaTestSettings.NumberOfTestsRequested.ToString()
                });
                testResult.AppendParameter(new Parameter
                {
                    Key = "Balance:NumberOfSeries",
                    Value = IntAbaTestSettings.NumberOfSeries.ToString()
                });
                testResult.AppendParameter(new TranslatableParameter
                { Key = "Balance:Method_", Value = EnumToTranslatableKey.GetKey(IntAbaTestSettings.MethodSelection)});

                // Each series gets a title with its number, a table header, one row per
                // measurement and then a summary block.
                foreach (InternalRepeatabilityAbaTestResult results in SeriesResultsList)
                {
                    testResult.AppendTitle(new TitleWithValue
                    { Key = "Balance:MeasurementResultsSeries", Value = results.SeriesNumber.ToString() });
                    testResult.AppendTableHeader(new TableHeaderRptAba
                        {
                            Keys = new[]
                            {
                                "Balance:Nr",
                                "Balance:AReading",
                                "Balance:BReading",
                                "Balance:Difference",
                                "Balance:ActualStdDeviation",
                                "Balance:Timestamp",
                                "Balance:CellTemperature"
                            }
                        });

                    foreach (RepeatabilityAbaTestMeasurement measurement in results.ReadOnlyTestMeasurements)
                    {
                        // A missing reading or difference becomes an empty cell. The timestamp
                        // uses the "T" long-time pattern of the current culture. The temperature
                        // uses "#.00", so 22.5 prints as 22.50°C and 0.5 as .50°C; a missing or NA
                        // temperature prints the Balance:NA key.
                        testResult.AppendTableRow(new TableRowRptAba
                        {
                            Values = new[]
                            {
                                measurement.SampleId.ToString(),
                                measurement.AReading != null ? FormatWeight(measurement.AReading.Reading) : "",
                                measurement.BReading != null ? FormatWeight(measurement.BReading.Reading) : "",
                                (measurement.Difference != null) ? FormatWeight(measurement.Difference) : "",
                                measurement.IsActualStdDeviationNa ? "Balance:NA" : (measurement.ActualStdDeviation == null) ? "" : FormatWeight(measurement.ActualStdDeviation),
                                measurement.Timestamp != null ? measurement.Timestamp.Value.ToString("T") : null,
                                !measurement.Temperature.HasValue ? "Balance:NA" : (measurement.IsTemperatureNa ? "Balance:NA" : string.Format("{0:#.00}°C",measurement.Temperature))
                                              
                            }
                        });
                    }

                    // The per-series summary repeats the series' own tolerance and its pass or
                    // fail result.
                    testResult.AppendTitle(new TitleWithValue
                    { Key = "Balance:ResultsSeries", Value = results.SeriesNumber.ToString() });
                    testResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:MeanOfDifferences",
                        Value = FormatWeight(results.MeanDifference)
                    });
                    testResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:MinOfDifferences",
                        Value = FormatWeight(results.MinDifference)
                    });
                    testResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:MaxOfDifferences",
                        Value = FormatWeight(results.MaxDifference)
                    });
                    testResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:StandardDeviation",
                        Value = FormatWeight(results.StandardDeviation)
                    });
                    testResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:Tolerance",
                        Value = FormatWeight(results.ToleranceAba)
                    });
                    testResult.AppendParameter(new TranslatableParameter
                    {
                        Key = "Balance:TestResult",
                        Value = EnumToTranslatableKey.GetKey(results.ExecutorResult)
                    });
                }

                testResult.AppendTitle(new Title {Key = "Balance:OverallResultsTitle"});

                TestResult finalTestResult;
                // Timeout takes priority. Otherwise the overall result is Passed when every series
                // passed, even if Result itself is Canceled, and Failed in all other cases.
                if (Result == ExecutorResult.Timeout)
                {
                    finalTestResult = TestResult.Timeout;
                }
                else if (SeriesResultsList.All(x => x.ExecutorResult == ExecutorResult.Passed))
                {
                    finalTestResult = TestResult.Passed;
                }
                else
                {
                    finalTestResult = TestResult.Failed;
                }

                testResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:TestResult",
                    Value = EnumToTranslatableKey.GetKey(finalTestResult)
                });
                RecordService.AppendPart(testResult);
            }
            // catch and add error state to record
            catch (Exception ex)
            {
                // Errors while building are logged, and the record is still finished below, so it
                // is always closed.
                Logger.Error(ex);
            }

            RecordService.FinishRecord();
            // Customer report errors are swallowed so they cannot change the outcome of the run.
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

        // ---------------------------------------------
        // CreateCustomerReportEntry
        // ---------------------------------------------

        private void CreateCustomerReportEntry()
        {
            // The section title carries the Result name at the moment the section is built.
            Section section = CreateReportSection();

            var converterToDisplayAttributeConverter = new EnumToDisplayAttributeConverter();
            ICustomerReportItem testSettingsTable =
                ReportHelper.TableBuilder.createTable(ReportItemId.TestSettings.ToString(),
                    Properties.Text.TestSettingsTitle,
                    Properties.Text.Values);
            // The selection is shown by its display-attribute name, resolved with the invariant
            // culture.
            ReportHelper.TableBuilder.addDataRowToTable((Table) testSettingsTable,
                "", Properties.Text.Testload,
                (string) converterToDisplayAttributeConverter.Convert(IntAbaTestSettings.InternalWeightsSelection, typeof(EInternalWeightsSelection),
                    "Name", System.Globalization.CultureInfo.InvariantCulture));

            ReportHelper.TableBuilder.addDataRowToTable((Table) testSettingsTable,
                "", Properties.Text.StabilizationTime, RepAbaTestSettings.StabilizationTime + " " + 
                Properties.Text.SecondUnit);

            ReportHelper.TableBuilder.addDataRowToTable((Table) testSettingsTable,
                "", Properties.Text.NumberOfSeries, IntAbaTestSettings.NumberOfSeries.ToString());

            section.addChild(ref testSettingsTable);

            foreach (var testResultSeriesItems in SeriesResultsList)
            {
                ICustomerReportItem testResultSeriesTable = ReportHelper.TableBuilder.createTable(ReportItemId.SeriesResultsTable.ToString(),
                    Properties.Text.MeasurementsSeries + " " + testResultSeriesItems.SeriesNumber, Properties.Text.Values,
                    Properties.Text.Values);

                // The metadata holds twice the pretest count; for example, 2 pretests give "4".
                testResultSeriesTable.addMetaData("AddtionalPreWeighingRows", (IntAbaTestSettings.NumberOfPretestsRequested * 2).ToString());

                foreach (RepeatabilityAbaTestMeasurement measurement in testResultSeriesItems.ReadOnlyTestMeasurements)
                {
                    // Each row has one reading column: the A reading if there is one, else the B
                    // reading, else empty, followed by the difference.
                    ReportHelper.TableBuilder.addDataRowToTable((Table) testResultSeriesTable, "",
                        measurement.SampleId,
                        measurement.AReading != null
                            ? FormatWeight(measurement.AReading.Reading)
                            : measurement.BReading != null
                                ? FormatWeight(measurement.BReading.Reading)
                                : string.Empty,
                        measurement.Difference != null ? FormatWeight(measurement.Difference) : string.Empty
                        );
                }

                section.addChild(ref testResultSeriesTable);

                ICustomerReportItem resultsSeriesTable = ReportHelper.TableBuilder.createTable(ReportItemId.ResultsSeriesTable.ToString(),
                    Properties.Text.ResultsSeries + " " + testResultSeriesItems.SeriesNumber, Properties.Text.Values);

                ReportHelper.TableBuilder.addDataRowToTable((Table) resultsSeriesTable,
                     "", Properties.Text.StdDeviationAba,
                     FormatWeight(testResultSeriesItems.StandardDeviation));

                ReportHelper.TableBuilder.addDataRowToTable((Table) resultsSeriesTable,
                    "", Properties.Text.ManufacturerSpecification,
                    FormatWeight(testResultSeriesItems.ToleranceAba));

                ReportHelper.TableBuilder.addDataRowToTable((Table) resultsSeriesTable,
                    "", Properties.Text.SpecificationMet,
                    testResultSeriesItems.ExecutorResult == ExecutorResult.Passed ? Properties.Text.Yes : Properties.Text.No);

                section.addChild(ref resultsSeriesTable);
            }

            ICustomerReportItem overallResultsTable = ReportHelper.TableBuilder.createTable(ReportItemId.ResultsSeriesTable.ToString(),
                Properties.Text.OverallResultsTitle, Properties.Text.Values);

            // The overall row here follows Result directly, whereas the record above judges the
            // series individually.
            ReportHelper.TableBuilder.addDataRowToTable((Table) overallResultsTable,
                "", Properties.Text.SpecificationMet,
                Result == ExecutorResult.Passed ? Properties.Text.Yes : Properties.Text.No);

            section.addChild(ref overallResultsTable);

            _customerReportFileHandler.AddDataToFile(section);
        }

        private InternalRepeatabilityAbaTestResult CreateNewInternalRepeatabilityAbaTestResult()
        {
            // The number is taken before the new entry is added, so a list holding 2 series
            // creates series 3.
            var result = new InternalRepeatabilityAbaTestResult(SeriesResultsList.Count + 1);
            // Each new series starts from the current settings, so changing the settings between
            // series would give them different tolerances or counts.
            result.Reset(RepeatTestSettings.TestWeight, RepAbaTestSettings.ToleranceAba, RepeatTestSettings.MeasurementUnit, RepAbaTestSettings.NumberOfPretestsRequested, RepAbaTestSettings.NumberOfTestsRequested);
            return result;
        }

        protected override Task OnCancelAsync()
        {
            // A canceled test still writes a section to the customer report, with its title and
            // Result but no tables.
            if (_needsCustomerReportEntry)
            {
                Section section = CreateReportSection();

                _customerReportFileHandler.AddDataToFile(section);
            }

            // Returns an already completed task, because this override does no asynchronous work.
            return Task.FromResult<int>(default(int));
        }

        private Section CreateReportSection()
        {
            // The section id is the name of the McInternalRepeatabilityAba member.
            return new Section(MassComparatorTest.McInternalRepeatabilityAba.ToString(),
                Properties.Text.RepeatabilityAbaInternal,
                Result.ToString());
        }

        // ---------------------------------------------
        // members, properties
        // ---------------------------------------------

        private static readonly ILogger Logger = new Logger();
        private readonly bool _needsCustomerReportEntry;
        private readonly ICustomerReportFileHandler _customerReportFileHandler;
    }
}
