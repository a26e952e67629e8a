/*
 * Runs a repeatability test that uses the balance's built-in weights in place of external test
 * weights. Initialization requires a connected core, loads the specification and resets settings
 * and result. Activation switches the balance on, checks whether it is an approved model
 * (switching to service mode if so), reads the number of built-in weights and removes any applied
 * weight. RunAsync then calls RunStateMachine once per CycleTime, alternating between readings
 * with the built-in weight removed and with it applied until the result reports all measurements
 * done. Public methods only post an AsyncRequest that the next pass consumes, and a Repeat or
 * Finish ends in a record written by CreateRecord.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
	/// <summary>
	/// Common code for the <see cref="IInternalRepeatabilityService"/> Expert and the Workflow Activity
	/// </summary>
	/// <remarks>
	/// Do not reference this type outside this dll.
	/// </remarks>
	public class InternalRepeatabilityBaseTestActivity : RepeatabilityBaseTestActivity
    {
        #region fields

        /// <summary>
        /// Used only in Fixed value-release mode, where readings wait for a countdown instead of
        /// balance stability. Its Counter changes are re-raised as a State change, and a change of
        /// IsFinished calls TakeWeight. It is ended on every reset and cleaned up on Finish and on
        /// an unexpected failure in RunAsync.
        /// </summary>
        protected readonly StabilizationTimer StabilizationTimer = new StabilizationTimer();

        /// <summary>
        /// The four fields are set once, after the constructor's null checks. _core is also checked
        /// for Connected before initialization and before built-in weights are removed in
        /// RunAsync's finally block.
        /// </summary>
        private readonly IBalanceInfo _balanceInfo;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly IBuiltInWeights _builtInWeights;
        private readonly ICore _core;

        #endregion

        public override string Name
        {
            get { return Text.InternalRepeatabilityTestTitle; }
        }

        /// <summary>
        /// Creates the internal-specific settings on first read when the base slot is empty. If
        /// ActivityTestSettings ever holds another settings type, the cast in
        /// InternalRepeatTestSettings throws InvalidCastException.
        /// </summary>
        public override RepeatabilityBaseSettings RepeatTestSettings => ActivityTestSettings ?? (ActivityTestSettings = new InternalRepeatabilityBaseSettings());

        /// <summary>
        /// Creates the result the same lazy way, and InternalRepeatTestResult casts it the same
        /// way.
        /// </summary>
        public override RepeatabilityBaseTestResult RepeatTestResult => ActivityTestResult ?? (ActivityTestResult = new InternalRepeatabilityBaseTestResult());

        public InternalRepeatabilityBaseSettings InternalRepeatTestSettings => (InternalRepeatabilityBaseSettings)RepeatTestSettings;

        public InternalRepeatabilityBaseTestResult InternalRepeatTestResult => (InternalRepeatabilityBaseTestResult)RepeatTestResult;

        /// <summary>
        /// Filled from the built-in weights during activation. LoadInternalWeight reads it to
        /// decide which weight to apply.
        /// </summary>
        public int NumberOfBalanceInternalWeights => InternalRepeatTestSettings.NumberOfBalanceInternalWeights;

        protected ICore Core => _core;

        /// <summary>
        /// Listeners are notified of counter changes through a State change, not through this
        /// property's name.
        /// </summary>
        public int StabilizationTimeCounter => StabilizationTimer.Counter;

        /// <summary>
        /// balanceModeManager goes to the base constructor and is also kept here for
        /// SwitchBalanceMode. Each of the four dependencies checked below throws
        /// ArgumentNullException when null.
        /// </summary>
        public InternalRepeatabilityBaseTestActivity(PRIRONOR.Lars3.Record.IRecordService recordService,
            IBalance balance,
            IBalanceInfo balanceInfo,
            IBalanceModeManager balanceModeManager,
            ICore core,
            IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider,
            IBuiltInWeights builtInWeights)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            if (balanceInfo == null)
            {
                throw new ArgumentNullException(nameof(balanceInfo));
            }

            if (balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }

            if (builtInWeights == null)
            {
                throw new ArgumentNullException(nameof(builtInWeights));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            _balanceInfo = balanceInfo;
            _balanceModeManager = balanceModeManager;
            _builtInWeights = builtInWeights;
            _core = core;
        }

        /// <summary>
        /// Refuses to initialize unless the core reports Connected. The order matters: the
        /// specification is loaded first, then settings are reset to defaults, then the result is
        /// reset from those defaults. An UnsupportedUnitException from that sequence is rethrown as
        /// an InvalidOperationException with a localized message.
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
                RepeatTestSettings.ResetToDefaults();
                OnInitializeReset();
            }
            catch (UnsupportedUnitException e)
            {
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Initialize the data of the Activity
        /// </summary>
        protected override void OnInitializeReset()
        {
            // Clears the result and sizes it from the current tolerance, unit and requested
            // pretest and test counts, so the settings must be in their final state first.
            InternalRepeatTestResult.Reset(RepeatTestSettings.Tolerance, RepeatTestSettings.MeasurementUnit, InternalRepeatTestSettings.NumberOfPretestsRequested, InternalRepeatTestSettings.NumberOfTestsRequested);
        }

        /// <summary>
        /// Prepares the balance each time the activity becomes active. The busy-instrument path
        /// ends in Finished, and each later step checks State so it is skipped.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Any failure to switch the balance on is swallowed, so activation carries on.
                await Balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
            }

            var isApprovedModel = _balanceInfo.IsApprovedModel;

            // The balance is only queried when the cached balance info does not already report an
            // approved model.
            if (!isApprovedModel)
            {
                try
                {
                    //check if Instrument is busy
                    isApprovedModel = await Balance.IsApprovedModel(cancellationToken);
                }
                catch (ConnectorException)
                {
                    // A ConnectorException here is taken to mean the instrument is busy. State
                    // becomes Finished so that mode switching and test preparation below are
                    // skipped.
                    ErrorState = ErrorState.InstrumentBusy;
                    State = RepeatabilityState.Finished;
                }
                catch (Exception e)
                {
                    //not busy - so some other Exception or maybe disconnected
                    throw new Exception(Text.InstrumentBusyInstruction, e);
                }
            }

            // Approved models must be put into service mode first. SwitchBalanceMode may change
            // State to AwaitingApprovedModeSwitch or Finished.
            if (isApprovedModel && State != RepeatabilityState.Finished)
            {
                await SwitchBalanceMode(cancellationToken);
            }


            if (State != RepeatabilityState.Finished)
            {
                // The weight count is stored in the settings and announced so that views can offer
                // the right weight selection.
                InternalRepeatTestSettings.NumberOfBalanceInternalWeights = await _builtInWeights.GetNumberOfWeights(cancellationToken);
                RaisePropertyChanged(nameof(NumberOfBalanceInternalWeights));

                RepeatTestResult.PropertyChanged += _testResult_PropertyChanged;
                StabilizationTimer.PropertyChanged += _stabilizationTimer_PropertyChanged;

                // Issues, result and error state are cleared before the built-in weights are
                // removed, so each run starts with an empty pan. The removal uses the activity's
                // own CancellationTokenSource, not the activation token.
                PendingIssueProvider.ClearIssues();
                Result = ExecutorResult.NotAvailable;
                ErrorState = ErrorState.NoError;

                await UnloadInternalWeight(CancellationTokenSource.Token);
                State = RepeatabilityState.AwaitingSettingsConfirmation;
            }

            await base.OnActivatedAsync(cancellationToken);

            // On the busy path, completion is raised only after base activation, so listeners see
            // Finished with a NotAvailable result and an InstrumentBusy error.
            if (State == RepeatabilityState.Finished && Result == ExecutorResult.NotAvailable && ErrorState == ErrorState.InstrumentBusy)
            {
                RaiseCompleted();
            }
        }

        /// <summary>
        /// Asks the mode manager to ensure service mode. Its callback maps a Confirm state to
        /// AwaitingApprovedModeSwitch and any other reported state to Finished. Cancelling the
        /// switch marks the run Canceled and Finished and does not rethrow.
        /// </summary>
        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            try
            {
                await _balanceModeManager
                    .EnsureModeAsync(BalanceMode.Service,
                        state => { State = state == BalanceModeManagerState.Confirm ? RepeatabilityState.AwaitingApprovedModeSwitch : RepeatabilityState.Finished; },
                        cancellationToken);
            }
            catch (OperationCanceledException)
            {
                Result = ExecutorResult.Canceled;
                State = RepeatabilityState.Finished;
            }
        }

        /// <summary>
        /// PreResetInternal resets the result with the settings as they are now, and only
        /// afterwards are the settings returned to defaults. The result therefore keeps the
        /// previous sizes until the next OnInitializeReset or ConfirmSettings.
        /// </summary>
        protected override void ResetInternal()
        {
            PreResetInternal();
            RepeatTestSettings.ResetToDefaults();
        }

        /// <summary>
        /// Stops any running countdown and clears the measurements. RunAsync also uses it after a
        /// Reset or Repeat request, where settings must stay as they are.
        /// </summary>
        protected override void PreResetInternal()
        {
            base.PreResetInternal();
            StabilizationTimer.End();
            InternalRepeatTestResult.Reset(RepeatTestSettings.Tolerance, RepeatTestSettings.MeasurementUnit, InternalRepeatTestSettings.NumberOfPretestsRequested, InternalRepeatTestSettings.NumberOfTestsRequested);
        }

        /// <summary>
        /// Fire-and-forget helper used by Reset when no run is active. Exceptions from removing the
        /// weights are swallowed, but ApplyInternalWeight will already have set Result, ErrorState
        /// and State before throwing.
        /// </summary>
        private async void ResetInternalAndUnloadInternalWeight()
        {
            ResetInternal();

            try
            {
                await UnloadInternalWeight(CancellationTokenSource.Token);
            }
            catch
            { }
        }

        /// <summary>
        /// Deactivation always returns the activity to waiting for settings confirmation.
        /// </summary>
        protected override void OnDeactivate()
        {
            State = RepeatabilityState.AwaitingSettingsConfirmation;
        }

        /// <summary>
        /// A change to the measurement list is reported as a change of Result, so listeners refresh
        /// the result view.
        /// </summary>
        private void _testResult_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InternalRepeatTestResult.ReadOnlyTestMeasurements))
            {
                RaisePropertyChanged(nameof(Result));
            }
        }

        /// <summary>
        /// Bridges the countdown into the state machine.
        /// </summary>
        private void _stabilizationTimer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(StabilizationTimer.Counter):
                    // Each counter tick is announced as a State change, so listeners bound to
                    // State re-read the countdown.
                    RaisePropertyChanged(nameof(State));
                    break;

                case nameof(StabilizationTimer.IsFinished):
                    // A change of IsFinished posts a TakeWeight request. TakeWeight throws
                    // InvalidOperationException if State is not one of its three accepted states,
                    // and that exception would surface inside this event handler.
                    TakeWeight();
                    break;
            }
        }

        public override bool HasUnsavedData
        {
            // While the activity waits for approval of the mode switch, it never reports unsaved
            // data, whatever the base class says.
            get { return State != RepeatabilityState.AwaitingApprovedModeSwitch && base.HasUnsavedData; }
        }

        /// <summary>
        /// Drives a whole run. The loop calls RunStateMachine, then waits CycleTime, until Finished
        /// is reached or a Reset or Repeat request appears. Those two requests are checked by the
        /// loop condition before RunStateMachine reads and clears AsyncReq.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = RepeatabilityState.SettingsConfirmed;

            try
            {
                while (State != RepeatabilityState.Finished && AsyncReq != AsyncRequest.Reset && AsyncReq != AsyncRequest.Repeat)
                {
                    await RunStateMachine(cancellationToken);
                    await Task.Delay(CycleTime, cancellationToken);
                }

                // A normal end writes the record and raises completion without going back to
                // settings confirmation.
                if (State == RepeatabilityState.Finished)
                {
                    await CreateRecord(cancellationToken);
                    RaiseCompleted();
                    return;
                }

                // Reset discards the run and restores default settings. Repeat writes a record of
                // the run so far and keeps the settings.
                if (AsyncReq == AsyncRequest.Reset)
                {
                    State = RepeatabilityState.FinishedForReset;
                    RepeatTestSettings.ResetToDefaults();
                }
                else if (AsyncReq == AsyncRequest.Repeat)
                {
                    await CreateRecord(cancellationToken);
                }

                // After either request, the measurements are cleared, the weights are removed and
                // the activity waits for settings confirmation, so RunAsync can be started again.
                PreResetInternal();
                await UnloadInternalWeight(CancellationTokenSource.Token);
                State = RepeatabilityState.AwaitingSettingsConfirmation;
            }

            catch (ConnectorException)
            {
                // A ConnectorException is treated as a busy instrument. The run ends as Finished
                // and completion is raised, but the exception is not rethrown.
                ErrorState = ErrorState.InstrumentBusy;
                State = RepeatabilityState.Finished;
                RaiseCompleted();
            }

            catch (Exception e)
            {
                // Any other exception cancels the run, resets settings and result, and cleans up
                // the timer. Only a failure that is not a cancellation is marked InstrumentBusy,
                // and the exception is rethrown.
                Result = ExecutorResult.Canceled;
                ResetInternal();
                State = RepeatabilityState.AwaitingSettingsConfirmation;
                StabilizationTimer.Cleanup();

                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }

                throw;
            }

            finally
            {
                // Whatever the outcome, the built-in weights are removed if the core is still
                // connected. CancellationToken.None keeps a cancelled run from skipping the
                // removal, and failures here are ignored.
                if (_core.CoreState == CoreState.Connected)
                {
                    try
                    {
                        await _builtInWeights.ApplyWeight(CancellationToken.None, BuiltInWeight.None);
                    }
                    catch
                    {
                        //ignored
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so that derived classes can change where readings come from. Every reading for
        /// the state machine comes through here.
        /// </summary>
        protected virtual async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }

        /// <summary>
        /// One pass of the test. AsyncReq is copied and cleared at once, so a request affects only
        /// this pass, and a request the current state does not handle is dropped.
        /// </summary>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            var localAsyncRequest = AsyncReq;
            AsyncReq = AsyncRequest.None;
            IWeightSample currentWeight = null;
            var isStable = false;
            var loadRange = LoadRange.IsNotAvailable;

            // Every state except ReadyToFinish takes a fresh reading. In ReadyToFinish,
            // currentWeight stays null and ErrorState keeps its previous value.
            if (State != RepeatabilityState.ReadyToFinish)
            {
                currentWeight = await GetCurrentWeight(cancellationToken);
                loadRange = currentWeight.LoadRange;
                isStable = currentWeight.IsStable;

                // Error classification takes the first match: a display unit other than None that
                // differs from the test unit gives WrongBalanceUnit. Otherwise a missing reading
                // or any load range other than Normal gives NoValidWeight. For example, an
                // Overload reading in the test unit gives NoValidWeight with loadRange Overload.
                if (currentWeight.DisplayUnit != Unit.None && currentWeight.DisplayUnit != RepeatTestSettings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if (currentWeight.Reading == null || loadRange != LoadRange.Normal)
                {
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;
                }
            }

            switch (State)
            {
                case RepeatabilityState.SettingsConfirmed:
                    // Settings confirmation resets the result with the confirmed settings and
                    // captures the start status for the record. Then it asks for an empty pan.
                    if (localAsyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        InternalRepeatTestResult.Reset(RepeatTestSettings.Tolerance, RepeatTestSettings.MeasurementUnit, InternalRepeatTestSettings.NumberOfPretestsRequested, InternalRepeatTestSettings.NumberOfTestsRequested);
                        await StartStatusRecord(cancellationToken);
                        State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }

                    break;

                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    if (localAsyncRequest == AsyncRequest.ConfirmPanEmpty)
                    {
                        // Zeroing runs on SubTaskCancellationToken, which is linked to the run
                        // token and can also be cancelled by Reset. After zeroing, a new
                        // measurement is started, and the first reading of each cycle is taken
                        // with the built-in weight removed.
                        try
                        {
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                            {
                                State = RepeatabilityState.Zeroing;

                                // Zero the balance
                                await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);

                                InternalRepeatTestResult.SetNextMeasurement();

                                State = RepeatabilityState.AwaitingUnloadInternalWeightStability;
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector failure is rethrown to RunAsync, which turns it into a
                            // busy Finished state. A timeout or a cancellation is handled here and
                            // only moves the run to ReadyToFinish.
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

                case RepeatabilityState.AwaitingInternalWeightLoad:
                    // The weight is applied only when the current reading is valid, so the state
                    // repeats on each pass until it is.
                    if (ErrorState == ErrorState.NoError)
                    {
                        await LoadInternalWeight(cancellationToken);
                        State = RepeatabilityState.AwaitingInternalWeightLoaded;
                    }

                    break;

                case RepeatabilityState.AwaitingInternalWeightLoaded:
                    // NoValidWeight is accepted here as well as NoError, because an applied weight
                    // can give a reading outside Normal. Overload goes to the overload state.
                    // Otherwise Fixed mode starts a countdown of StabilizationTime and Free mode
                    // waits for stability.
                    if (ErrorState == ErrorState.NoError || ErrorState == ErrorState.NoValidWeight)
                    {
                        if (loadRange == LoadRange.Overload)
                        {
                            State = RepeatabilityState.InternalWeightLoadOverload;
                        }
                        else if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Fixed)
                        {
                            StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
                            State = RepeatabilityState.AwaitingTestWeightLoadStabilityTimer;
                        }
                        else
                        {
                            State = RepeatabilityState.AwaitingTestWeightLoadStability;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightLoadStabilityTimer:
                    // Any reading error pauses the countdown. Once the reading is valid again, the
                    // countdown resumes unless it has already finished.
                    if (ErrorState != ErrorState.NoError)
                    {
                        StabilizationTimer.Stop();
                    }
                    else
                    {
                        if (!StabilizationTimer.IsFinished)
                        {
                            StabilizationTimer.Start();
                        }

                        if (loadRange != LoadRange.Normal) //overload, underload
                        {
                            StabilizationTimer.Stop();
                            State = RepeatabilityState.InternalWeightLoadOverload;
                        }
                        else if (localAsyncRequest == AsyncRequest.TakeWeight)
                        {
                            State = RepeatabilityState.TakingMeasurement;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightLoadStability:
                    // In Free mode, the with-weight reading is taken on the first pass that is
                    // valid and stable.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (loadRange != LoadRange.Normal) //overload, underload
                        {
                            State = RepeatabilityState.InternalWeightLoadOverload;
                        }
                        else if (isStable)
                        {
                            State = RepeatabilityState.TakingMeasurement;
                        }
                    }

                    break;

                case RepeatabilityState.TakingMeasurement:
                    // Stores the reading as the with-weight sample. If the result then reports all
                    // measurements done, the outcome is fixed from its pass/fail verdict;
                    // otherwise the weight is removed for the next empty-pan reading.
                    StabilizationTimer.End();
                    InternalRepeatTestResult.SetTestWeightSample(currentWeight);
                    State = InternalRepeatTestResult.IsMeasurementFinished() ? RepeatabilityState.ReadyToFinish : RepeatabilityState.AwaitingInternalWeightUnload;

                    if (State == RepeatabilityState.ReadyToFinish)
                    {
                        Result = RepeatTestResult.TestResult == TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                    }

                    break;

                case RepeatabilityState.InternalWeightLoadOverload:
                    // An overload while the measurement list holds exactly one entry fails the
                    // test with InternalWeightOverload. After that, the state only waits for the
                    // load range to return to Normal; ErrorState is not checked here.
                    if (RepeatTestResult.ReadOnlyTestMeasurements.Count == 1 && loadRange == LoadRange.Overload)
                    {
                        ErrorState = ErrorState.InternalWeightOverload;
                        Result = ExecutorResult.Failed;
                        State = RepeatabilityState.ReadyToFinish;
                    }
                    else if (loadRange == LoadRange.Normal)
                    {
                        // Free mode goes back to the loaded check. Fixed mode resumes an
                        // unfinished countdown or starts a new one of StabilizationTime.
                        if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Free)
                        {
                            State = RepeatabilityState.AwaitingInternalWeightLoaded;
                        }
                        else
                        {
                            if (!StabilizationTimer.IsFinished)
                            {
                                StabilizationTimer.Start();
                            }
                            else
                            {
                                StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
                            }

                            State = RepeatabilityState.AwaitingTestWeightLoadStabilityTimer;
                        }
                    }

                    break;

                case RepeatabilityState.InternalWeightUnloadOverload:
                    // The unloaded counterpart of the overload state. It needs both a valid
                    // reading and a Normal range before it resumes the empty-pan wait in the
                    // current value-release mode.
                    if (ErrorState == ErrorState.NoError && loadRange == LoadRange.Normal)
                    {
                        if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Free)
                        {
                            State = RepeatabilityState.AwaitingUnloadInternalWeightStability;
                        }
                        else
                        {
                            if (!StabilizationTimer.IsFinished)
                            {
                                StabilizationTimer.Start();
                            }
                            else
                            {
                                StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
                            }

                            State = RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingInternalWeightUnload:
                    // Weight removal is only issued when the reading is valid.
                    if (ErrorState == ErrorState.NoError)
                    {
                        await UnloadInternalWeight(cancellationToken);
                        State = RepeatabilityState.AwaitingInternalWeightUnloaded;
                    }

                    break;

                case RepeatabilityState.AwaitingInternalWeightUnloaded:
                    // Unlike the loaded check, an invalid reading keeps this state waiting. A
                    // valid reading leads to the Free stability wait or to a new Fixed countdown.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (loadRange != LoadRange.Normal)
                        {
                            State = RepeatabilityState.InternalWeightUnloadOverload;
                        }
                        else if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Free)
                        {
                            State = RepeatabilityState.AwaitingUnloadInternalWeightStability;
                        }
                        else
                        {
                            StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
                            State = RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer:
                    // Same countdown handling as for the loaded weight, but a TakeWeight request
                    // leads to the empty-pan measurement.
                    if (ErrorState != ErrorState.NoError)
                    {
                        StabilizationTimer.Stop();
                    }
                    else
                    {
                        if (!StabilizationTimer.IsFinished)
                        {
                            StabilizationTimer.Start();
                        }

                        if (loadRange != LoadRange.Normal) //overload, underload
                        {
                            StabilizationTimer.Stop();
                            State = RepeatabilityState.InternalWeightUnloadOverload;
                        }
                        else if (localAsyncRequest == AsyncRequest.TakeWeight)
                        {
                            State = RepeatabilityState.TakingMeasurementUnloaded;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingUnloadInternalWeightStability:
                    // In Free mode, the empty-pan reading is taken on the first pass that is valid
                    // and stable.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (loadRange != LoadRange.Normal)
                        {
                            State = RepeatabilityState.InternalWeightUnloadOverload;
                        }
                        else if (isStable)
                        {
                            State = RepeatabilityState.TakingMeasurementUnloaded;
                        }
                    }

                    break;

                case RepeatabilityState.TakingMeasurementUnloaded:
                    // Completion is checked before the empty-pan reading is stored. A finished
                    // result ends the run without recording this reading; otherwise the reading is
                    // stored and the weight is applied again.
                    StabilizationTimer.End();

                    if (InternalRepeatTestResult.IsMeasurementFinished())
                    {
                        State = RepeatabilityState.ReadyToFinish;
                        Result = RepeatTestResult.TestResult == TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                    }
                    else
                    {
                        InternalRepeatTestResult.SetWithoutWeightSample(currentWeight);
                        State = RepeatabilityState.AwaitingInternalWeightLoad;
                    }

                    break;

                case RepeatabilityState.ReadyToFinish:
                    // Only an explicit Finish request leaves ReadyToFinish. RunAsync then sees
                    // Finished and writes the record.
                    if (localAsyncRequest == AsyncRequest.Finish)
                    {
                        State = RepeatabilityState.Finished;
                    }

                    break;

                // The remaining states need no work in this loop; they are entered or left by
                // other code.
                case RepeatabilityState.Finished:
                    break;

                case RepeatabilityState.FinishedForReset:
                    break;
                case RepeatabilityState.FinishedForRepeat:
                    break;
                case RepeatabilityState.AwaitingSettingsConfirmation:
                    break;
                case RepeatabilityState.RepeatPoint:
                    break;
                case RepeatabilityState.BeginDelay:
                    break;
                case RepeatabilityState.CheckIfFinished:
                    break;
                case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                    break;
                case RepeatabilityState.AwaitingPreloadWeightTakeoverRequest:
                    break;
            }
        }

        /// <summary>
        /// Picks which built-in weight to apply. A balance with one built-in weight always gets
        /// All, whatever the selection. With two weights, Weight2 maps to Second, for example. A
        /// selection not matched below leaves None, so no weight is applied.
        /// </summary>
        protected async Task LoadInternalWeight(CancellationToken cancellationToken)
        {
            var weightToApply = BuiltInWeight.None;

            if (InternalRepeatTestSettings.NumberOfBalanceInternalWeights == 1)
            {
                weightToApply = BuiltInWeight.All;
            }
            else
            {
                switch (InternalRepeatTestSettings.InternalWeightsSelection)
                {
                    case EInternalWeightsSelection.Weight1:
                        weightToApply = BuiltInWeight.First;
                        break;

                    case EInternalWeightsSelection.Weight2:
                        weightToApply = BuiltInWeight.Second;
                        break;

                    case EInternalWeightsSelection.WeightBoth:
                        weightToApply = BuiltInWeight.All;
                        break;
                }
            }

            await ApplyInternalWeight(cancellationToken, weightToApply);
        }

        /// <summary>
        /// Removing the weights is applying None.
        /// </summary>
        protected async Task UnloadInternalWeight(CancellationToken cancellationToken)
        {
            await ApplyInternalWeight(cancellationToken, BuiltInWeight.None);
        }

        /// <summary>
        /// Each call creates a fresh SubTaskCancellationToken, linked to the caller's token, so
        /// Reset can cancel just this call. Every failure sets Result and moves to ReadyToFinish
        /// before rethrowing. Cancellations and other non-connector errors also set ZeroFailed,
        /// while a ConnectorException leaves ErrorState as it was.
        /// </summary>
        private async Task ApplyInternalWeight(CancellationToken cancellationToken, BuiltInWeight builtInWeight)
        {
            try
            {
                using (SubTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                {
                    await _builtInWeights.ApplyWeight(SubTaskCancellationToken.Token, builtInWeight);
                }
            }
            catch (ConnectorException)
            {
                Result = ExecutorResult.Failed;
                State = RepeatabilityState.ReadyToFinish;
                throw;
            }
            catch (OperationCanceledException)
            {
                ErrorState = ErrorState.ZeroFailed;
                Result = ExecutorResult.Canceled;
                State = RepeatabilityState.ReadyToFinish;
                throw;
            }
            catch (Exception)
            {
                ErrorState = ErrorState.ZeroFailed;
                Result = ExecutorResult.Failed;
                State = RepeatabilityState.ReadyToFinish;
                throw;
            }
        }

        /// <summary>
        /// Resets settings immediately, outside the state machine.
        /// </summary>
        public void ResetSettingsToDefault()
        {
            RepeatTestSettings.ResetToDefaults();
        }

        /// <summary>
        /// Posts a request for the next RunStateMachine pass. Only the SettingsConfirmed state acts
        /// on ConfirmSettings; in any other state the request is dropped.
        /// </summary>
        public void ConfirmSettings()
        {
            AsyncReq = AsyncRequest.ConfirmSettings;
        }

        public void ConfirmPreloadOnPan()
        {
            AsyncReq = AsyncRequest.ConfirmPreloadOnPan;
        }

        public void ConfirmInternalWeightOverload()
        {
            AsyncReq = AsyncRequest.ConfirmInternalWeightOverload;
        }

        /// <summary>
        /// A weight can only be requested in the two countdown states or while awaiting a takeover
        /// request. Calling it in any other state throws InvalidOperationException.
        /// </summary>
        public override void TakeWeight()
        {
            if (State != RepeatabilityState.AwaitingTestWeightTakeoverRequest &&
                State != RepeatabilityState.AwaitingTestWeightLoadStabilityTimer &&
                State != RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer)
            {
                throw new InvalidOperationException();
            }

            AsyncReq = AsyncRequest.TakeWeight;
        }

        public override void Reset()
        {
            // With no run in progress, the reset happens at once and the weights are removed in
            // the background.
            if (State == RepeatabilityState.AwaitingSettingsConfirmation)
            {
                ResetInternalAndUnloadInternalWeight();
            }
            else
            {
                try
                {
                    // During a run, any zeroing or weight application in progress is cancelled,
                    // and RunAsync's loop handles the Reset request. Cancel on a source already
                    // disposed by its using block throws ObjectDisposedException, which the empty
                    // catch absorbs.
                    SubTaskCancellationToken?.Cancel();
                }
                catch (Exception)
                {
                }

                AsyncReq = AsyncRequest.Reset;
            }
        }

        public override void Finish()
        {
            // The countdown timer is cleaned up after the base Finish logic runs.
            base.Finish();
            StabilizationTimer.Cleanup();
        }

        /// <summary>
        /// Builds the record for a finished or repeated run. The record is named by the runtime
        /// type and holds the start status and end status of both the balance and the adjustment,
        /// the settings, one table row per measurement and the overall statistics. Any exception
        /// while building is swallowed, and FinishRecord still runs after the try block, so a
        /// partial record is closed too.
        /// </summary>
        protected override async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                RecordService.StartRecord(GetType().FullName);
                RecordService.AddConversionDictionary(PRIRONOR.Lars3.Balance.Record.RecordHelper.ConversionDictionary);
                RecordService.AppendPart(BalanceStartStatus);
                RecordService.AppendPart(AdjustmentStartStatus);
                RecordService.AppendPart(await PRIRONOR.Lars3.Balance.Record.RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
                RecordService.AppendPart(await PRIRONOR.Lars3.Balance.Record.RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

                var recordResult = new FormattedResult();
                recordResult.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
                // Counts are written as invariant-free ToString values, and the stabilization time
                // is followed by the localized seconds unit.
                recordResult.AppendParameter(new Parameter { Key = "Balance:NumberOfPretests", Value = InternalRepeatTestSettings.NumberOfPretestsRequested.ToString() });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:InternalWeights", Value = EnumToTranslatableKey.GetKey(InternalRepeatTestSettings.InternalWeightsSelection) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:NumberOfTests", Value = InternalRepeatTestSettings.NumberOfTestsRequested.ToString() });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:ValueRelease", Value = EnumToTranslatableKey.GetKey(InternalRepeatTestSettings.ValueRelease) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:StabilizationTime", Value = InternalRepeatTestSettings.StabilizationTime + " " + Text.SecondUnit });
                recordResult.AppendParameter(new Parameter { Key = "Balance:RemarksTitle", Value = InternalRepeatTestSettings.SettingsRemarks });
                recordResult.AppendTitle(new Title { Key = "Balance:MeasurementResults" });
                recordResult.AppendTableHeader(new TableHeader { Keys = new[] { "Balance:Measurement", "Balance:WithoutTestWeight", "Balance:WithTestWeight", "Balance:Deviation", "Balance:Timestamp" } });

                foreach (RepeatabilityBaseMeasurement measurement in InternalRepeatTestResult.ReadOnlyTestMeasurements)
                {
                    // A measurement whose weight was never applied has no TestWeightWeighing, so
                    // the ?. passes a null reading to FormatWeight for that column.
                    recordResult.AppendTableRow(new TableRow { Values = new[] { measurement.SampleId, FormatWeight(measurement.EmptyPanWeighing.Reading), FormatWeight(measurement.TestWeightWeighing?.Reading), FormatWeight(measurement.Deviation), measurement.Timestamp.ToString() } });
                }

                recordResult.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
                recordResult.AppendParameter(new Parameter { Key = "Balance:Mean", Value = FormatWeight(RepeatTestResult.MeanDeviation) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:Min", Value = FormatWeight(RepeatTestResult.MinDeviation) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:Max", Value = FormatWeight(RepeatTestResult.MaxDeviation) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:StandardDeviation", Value = FormatWeight(RepeatTestResult.StandardDeviation) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(RepeatTestSettings.Tolerance) });
                // The outcome is written as a translatable key of the executor Result, not of the
                // result object's TestResult.
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result) });
                RecordService.AppendPart(recordResult);
            }
            catch
            {
                // ignored
            }

            RecordService.FinishRecord(null);
        }
    }
}
