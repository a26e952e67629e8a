/*
 * Runs a combined external repeatability test on a balance. Each cycle takes one reading with the
 * pan empty and one with the test weight loaded, and the results are rated both as absolute
 * repeatability and as A-B-A repeatability, each against its own tolerance. OnInitializeAsync
 * loads the specification and resets settings and results. RunStateMachine is then called again
 * and again; each call consumes at most one pending AsyncReq request plus a fresh weight sample
 * and may advance State by one step. RunStateMachine_Undo removes the last measurement and moves
 * State back, while CanUndo and TakeWeight gate user requests. At the end, CreateRecord writes a
 * formatted record and, if a customer report handler was supplied, a customer report section;
 * OnCancelAsync writes only that section's header.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.ExternalCombined
{
    public abstract class ExternalRepeatabilityCombinedBaseTestActivity : RepeatabilityAbaBaseTestActivity
    {
        #region Fields

        /// <summary>
        /// Shared by all instances of this class; used here only to log exceptions raised while
        /// building the record.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        /// <summary>
        /// Fraction of the test weight used to detect unloading: the reading must fall below
        /// TestWeight minus this fraction of TestWeight. With a 200 g test weight, 200 − 160 = 40
        /// g, so any reading under 40 g counts as unloaded.
        /// </summary>
        protected const decimal DeflectionFactorUnload = 0.8m;

        /// <summary>
        /// Backing field for TestResultAbs; written only through the property so that a change
        /// notification is raised.
        /// </summary>
        private TestResult _testResultAbs;

        private TestResult _testResultAba;

        /// <summary>
        /// Optional; when it is null, no customer report data is written, and
        /// _needsCustomerReportEntry is false.
        /// </summary>
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        /// <summary>
        /// Fixed in the constructor; CreateRecord and OnCancelAsync check it before touching
        /// _customerReportFileHandler, so that handler is never dereferenced when it is null.
        /// </summary>
        private readonly bool _needsCustomerReportEntry;

        /// <summary>
        /// Three-way switch: true means mandatory, false means optional, and null means neither. It
        /// selects the values of TestType and TestName.
        /// </summary>
        private readonly bool? _isMandatoryTest;

        /// <summary>
        /// Type key of the customer report section built by CreateReportSection. When
        /// _isMandatoryTest is null, this returns an empty string, so the section gets an empty
        /// type.
        /// </summary>
        protected virtual string TestType
        {
            get
            {
                if (_isMandatoryTest == true)
                {
                    return MassComparatorTest.McExternalRepeatabilityCombinedMandatory.ToString();
                }

                if (_isMandatoryTest == false)
                {
                    return MassComparatorTest.McExternalRepeatabilityCombinedOptional.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Display title for the customer report section, chosen by the same three cases as
        /// TestType; null gives an empty title.
        /// </summary>
        protected virtual string TestName
        {
            get
            {
                if (_isMandatoryTest == true)
                {
                    return Text.RepeatabilityCombinedMandatory;
                }

                if (_isMandatoryTest == false)
                {
                    return Text.RepeatabilityCombinedOptional;
                }

                return string.Empty;
            }
        }

        #endregion

        #region Properties

        public override string Name
        {
            get
            {
                return Text.RepeatabilityCombinedextMCTestTitle;
            }
        }

        /// <summary>
        /// Creates the combined settings object lazily on first access and caches it in
        /// ActivityTestSettings. RepCombTestSettings casts this value, so the cast succeeds only if
        /// nothing stored a different settings type in ActivityTestSettings first.
        /// </summary>
        public override RepeatabilityBaseSettings RepeatTestSettings
        {
            get
            {
                return ActivityTestSettings ?? (ActivityTestSettings = new ExternalRepeatabilityCombinedTestSettings());
            }
        }

        /// <summary>
        /// Same lazy create-and-cache pattern for the result object, which RepCombTestResult casts
        /// to the combined result type.
        /// </summary>
        public override RepeatabilityBaseTestResult RepeatTestResult
        {
            get
            {
                return ActivityTestResult ?? (ActivityTestResult = new ExternalRepeatabilityCombinedTestResult());
            }
        }

        /// <summary>
        /// Typed view of RepeatTestSettings. The cast throws InvalidCastException if
        /// ActivityTestSettings holds a settings object of another type.
        /// </summary>
        public ExternalRepeatabilityCombinedTestSettings RepCombTestSettings
        {
            get
            {
                return (ExternalRepeatabilityCombinedTestSettings)RepeatTestSettings;
            }
        }

        /// <summary>
        /// Typed view of RepeatTestResult. It refers to the same object, so values read through
        /// either property come from one result instance.
        /// </summary>
        public ExternalRepeatabilityCombinedTestResult RepCombTestResult
        {
            get
            {
                return (ExternalRepeatabilityCombinedTestResult)RepeatTestResult;
            }
        }

        /// <summary>
        /// A-B-A verdict shown to the user. It is set when the test finishes, times out or is
        /// cancelled, and is reset to Undetermined by undo and by PreResetInternal.
        /// </summary>
        public TestResult TestResultAba
        {
            get
            {
                return this._testResultAba;
            }

            set
            {
                this._testResultAba = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Absolute verdict. It is always written together with TestResultAba, and each write
        /// raises its own change notification.
        /// </summary>
        public TestResult TestResultAbs
        {
            get
            {
                return this._testResultAbs;
            }

            set
            {
                this._testResultAbs = value;
                this.RaisePropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Both the customer report handler and isMandatoryTest are optional. Leaving the handler
        /// out turns off all customer report output; leaving isMandatoryTest out gives an empty
        /// section type and title.
        /// </summary>
        public ExternalRepeatabilityCombinedBaseTestActivity(
            PRIRONOR.Lars3.Record.IRecordService recordService,
            IBalance balance,
            IBalanceModeManager balanceModeManager,
            IBalanceInfo balanceInfo,
            ICore core,
            IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider,
            ICustomerReportFileHandler customerReportFileHandler = null,
            bool? isMandatoryTest = null)
            : base(
                recordService,
                balance,
                balanceModeManager,
                balanceInfo,
                core,
                weightProvider,
                testSpecificationProvider)
        {
            // Caches whether a handler exists so that later code tests this flag rather than the
            // handler itself.
            _needsCustomerReportEntry = customerReportFileHandler != null;
            _customerReportFileHandler = customerReportFileHandler;
            _isMandatoryTest = isMandatoryTest;
        }

        #region Methods

        #region RepeatabilityBaseTestActivity

        /// <summary>
        /// Fails fast with ConnectionRequiredException when the core is not connected, before any
        /// specification is loaded or any state is reset.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (this.Core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            try
            {
                // The specification is assigned first and the settings are reset after it. The
                // result is then reset from those just-reset settings: test weight, both
                // tolerances, unit, and the requested numbers of pretests and tests.
                this.RepeatTestSettings.Specification =
                    await this.TestSpecificationProvider.GetRepeatabilityAbaSpecification(cancellationToken);

                this.RepeatTestSettings.ResetToDefaults();
                this.RepCombTestResult.Reset(
                    this.RepeatTestSettings.TestWeight,
                    this.RepCombTestSettings.ToleranceAba,
                    this.RepeatTestSettings.Tolerance,
                    this.RepeatTestSettings.MeasurementUnit,
                    this.RepCombTestSettings.NumberOfPretestsRequested,
                    this.RepCombTestSettings.NumberOfTestsRequested);
            }
            catch (UnsupportedUnitException ex)
            {
                // An unsupported unit from the specification is rethrown as
                // InvalidOperationException with a localized message, and the original exception
                // is kept as the inner exception.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, ex);
            }

            // Base initialization runs only after the specification and resets above have
            // succeeded.
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Advances the test by at most one step per call. The pending request is read and then
        /// cleared, so each request is handled exactly once; a request that does not match the
        /// current state is dropped rather than queued.
        /// </summary>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            AsyncRequest asyncRequest = this.AsyncReq;
            this.AsyncReq = AsyncRequest.None;

            // Handle per-activity undo at first to make sure that outdata of cached activities is reset correctly
            if (asyncRequest == AsyncRequest.Undo)
            {
                this.RunStateMachine_Undo();
            }

            // These defaults remain in force in ReadyToFinish, where no weight is read at all, and
            // also whenever the sample is judged invalid below.
            IWeightSample currentWeightSample = null;
            var isInZeroRange = false;
            var isInLoadRange = false;
            decimal? currentWeightTemperature = null;

            if (this.State != RepeatabilityState.ReadyToFinish)
            {
                currentWeightSample = await this.WeightProvider.GetCurrentWeight(cancellationToken);

                // Temperature is read only for models that are not approved. If the call throws
                // NullReferenceException, the temperature stays null and the measurement is taken
                // without it.
                if (!this.IsApprovedModel)
                {
                    try
                    {
                        currentWeightTemperature = await this.Balance.GetLoadCellTemperature(cancellationToken);
                    }
                    catch (NullReferenceException)
                    {
                    }
                }

                // Additional checks to determine valid weight for allowed range
                if (currentWeightSample.DisplayUnit != Unit.None
                    && currentWeightSample.DisplayUnit != this.RepeatTestSettings.MeasurementUnit)
                {
                    // A sample with no display unit is accepted; any other unit that differs from
                    // the test's measurement unit blocks the range checks for this call.
                    this.ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if (currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal)
                {
                    // A missing reading or a load range other than Normal, such as overload or
                    // underload, counts as no valid weight; both range flags then stay false.
                    this.ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    this.ErrorState = ErrorState.NoError;

                    if (currentWeightSample.Reading != null)
                    {
                        // Checks whether the reading is near zero, using a band of TestWeight.Gram
                        // times DeflectionFactor; this flag drives the zero-related states below.
                        isInZeroRange = currentWeightSample.Reading.IsInRange(
                            Weight.Zero,
                            new Weight(this.RepeatTestSettings.TestWeight.Gram * DeflectionFactor));

                        // Checks the reading against the test weight with the same band; this flag
                        // drives load detection and tells when the weight has left the pan.
                        isInLoadRange = currentWeightSample.Reading.IsInRange(
                            this.RepeatTestSettings.TestWeight,
                            new Weight(this.RepeatTestSettings.TestWeight.Gram * DeflectionFactor));
                    }
                }
            }

            switch (this.State)
            {
                // On confirmation, the result is reset again from the confirmed settings. The
                // balance mode is switched and the status record is started, both before the
                // operator is asked to empty the pan.
                case RepeatabilityState.SettingsConfirmed:
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        this.RepCombTestResult.Reset(
                            this.RepeatTestSettings.TestWeight,
                            this.RepCombTestSettings.ToleranceAba,
                            this.RepeatTestSettings.Tolerance,
                            this.RepeatTestSettings.MeasurementUnit,
                            this.RepCombTestSettings.NumberOfPretestsRequested,
                            this.RepCombTestSettings.NumberOfTestsRequested);
                        await this.SwitchBalanceMode(cancellationToken);
                        await this.StartStatusRecord(cancellationToken);
                        this.State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }

                    break;

                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    // Only ConfirmPanEmpty leaves this state; zeroing then runs under its own
                    // cancellation source.
                    if (asyncRequest == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // Cancellation of the base task cancels this sub-task at once
                            using (this.SubTaskCancellationToken = new CancellationTokenSource())
                            using (cancellationToken.Register(this.SubTaskCancellationToken.Cancel))
                            {
                                // Zeroing is published as the state while the balance zeroes, so
                                // observers can see the operation in progress.
                                this.State = RepeatabilityState.Zeroing;
                                await this.Balance.SetBalanceToZeroAsync(this.SubTaskCancellationToken.Token);

                                this.State = RepeatabilityState.AwaitingWithoutTestWeight;
                                // Opens the first measurement cycle before any empty-pan reading
                                // is taken.
                                this.RepCombTestResult.SetNextMeasurement();
                                // Leaving the switch from inside the using blocks disposes both
                                // the cancellation registration and the sub-task source.
                                break;
                            }
                        }
                        catch (Connector.ConnectorException)
                        {
                            // A connector error fails the activity and moves it to ReadyToFinish,
                            // then propagates to the caller. The timeout and cancellation cases
                            // below do not propagate.
                            this.Result = ExecutorResult.Failed;
                            this.State = RepeatabilityState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            // A zeroing timeout marks both verdicts Timeout and fails the activity
                            // without rethrowing.
                            this.TestResultAbs = this.TestResultAba = TestResult.Timeout;
                            this.Result = ExecutorResult.Failed;
                            this.State = RepeatabilityState.ReadyToFinish;
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation, whether from the caller's token or the sub-task
                            // source, marks both verdicts Cancelled and sets the activity result
                            // to Canceled.
                            this.TestResultAbs = this.TestResultAba = TestResult.Cancelled;
                            this.Result = ExecutorResult.Canceled;
                            this.State = RepeatabilityState.ReadyToFinish;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingWithoutTestWeight:
                    // With auto start active, the stabilization timer starts at once. Otherwise
                    // the state machine first waits for a TakeWeight request in the Request2
                    // state, and only that request starts the timer.
                    if (this.RepCombTestSettings.AutoStartSelection == EAutoStart.Active)
                    {
                        this.StabilizationTimer.Initialize(this.RepCombTestSettings.StabilizationTime, 1000);
                        this.State = RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest;
                    }
                    else
                    {
                        this.State = RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest2;
                    }

                    break;

                case RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest:
                    // Only a TakeWeight request moves on to taking the empty-pan reading;
                    // TakeWeight routes this request here for both empty-pan takeover states.
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        this.State = RepeatabilityState.TakingWithoutTestWeightMeasurement;
                    }

                    break;

                case RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest2:
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // In manual mode the first TakeWeight request only starts the timer; a
                        // second TakeWeight request is needed in the follow-up state to take the
                        // reading.
                        this.StabilizationTimer.Initialize(this.RepCombTestSettings.StabilizationTime, 1000);
                        this.State = RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest;
                    }

                    break;

                case RepeatabilityState.TakingWithoutTestWeightMeasurement:
                    // The empty-pan reading is the sample fetched at the top of this same call; no
                    // stability or zero-range check is applied to it here.
                    this.StabilizationTimer.End();
                    this.RepCombTestResult.SetMeasurementWithoutTestWeight(currentWeightSample);

                    // Audible confirmation at 1000 Hz for 500 ms, played once for each reading
                    // taken.
                    Console.Beep(1000, 500);
                    this.State = RepeatabilityState.AwaitingTestWeightLoad;
                    break;

                // Waits for a stable reading inside the zero range before asking for the load
                // again; no transition in this class sets this state.
                case RepeatabilityState.AwaitingEmptyStability:
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        this.State = RepeatabilityState.AwaitingTestWeightLoad;
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightLoad:
                    // Waits until the reading is near the test weight, then starts the timer at
                    // once in auto mode or waits for a TakeWeight request in manual mode.
                    if (isInLoadRange)
                    {
                        if (this.RepCombTestSettings.AutoStartSelection == EAutoStart.Active)
                        {
                            this.StabilizationTimer.Initialize(this.RepCombTestSettings.StabilizationTime, 1000);
                            this.State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                        }
                        else
                        {
                            this.State = RepeatabilityState.AwaitingTestWeightTakeoverRequest2;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                    // An invalid weight takes priority here: the timer is paused with Stop rather
                    // than End, and the state is parked until a valid weight returns.
                    if (this.ErrorState == ErrorState.NoValidWeight)
                    {
                        this.StabilizationTimer.Stop();
                        this.State = RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight;
                    }
                    else
                    {
                        // If the weight leaves the load band, the timer stops and the state
                        // returns to load detection.
                        if (!isInLoadRange)
                        {
                            this.StabilizationTimer.Stop();
                            this.State = RepeatabilityState.AwaitingTestWeightLoad;
                        }

                        // This request is checked after the range check, so a TakeWeight request
                        // in the same call still moves the state to TakingMeasurement.
                        if (asyncRequest == AsyncRequest.TakeWeight)
                        {
                            this.State = RepeatabilityState.TakingMeasurement;
                        }
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                    // In manual mode, removing the weight returns to load detection. A TakeWeight
                    // request while the weight is in range starts the timer and hands over to the
                    // auto-style takeover state.
                    if (!isInLoadRange)
                    {
                        this.State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        this.StabilizationTimer.Initialize(this.RepCombTestSettings.StabilizationTime, 1000);
                        this.State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }

                    break;

                case RepeatabilityState.TakingMeasurement:
                    // The loaded reading comes from this call's sample together with the load-cell
                    // temperature, which is null for approved models or when the temperature read
                    // failed.
                    this.StabilizationTimer.End();
                    this.RepCombTestResult.SetMeasurement(currentWeightSample, currentWeightTemperature);

                    Console.Beep(1000, 500);
                    // Once all pretests and tests are done, both verdicts are copied out. The
                    // activity passes only if both pass: absolute Passed and A-B-A Failed gives
                    // Failed.
                    if (this.RepCombTestResult.IsMeasurementFinished())
                    {
                        this.TestResultAbs = this.RepCombTestResult.TestResultAbsolute;
                        this.TestResultAba = this.RepCombTestResult.TestResult;

                        this.Result = this.RepCombTestResult.TestResultAbsolute == TestResult.Passed
                                      && this.RepeatTestResult.TestResult == TestResult.Passed ?
                                          ExecutorResult.Passed :
                                          ExecutorResult.Failed;

                        this.State = RepeatabilityState.ReadyToFinish;
                    }
                    else
                    {
                        this.State = RepeatabilityState.AwaitingTestWeightUnload;
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightUnload:
                    // The next cycle starts only after a valid reading falls below the unload
                    // threshold. With a 50 g test weight, the threshold is 50 − 40 = 10 g.
                    if (this.ErrorState == ErrorState.NoError
                        && currentWeightSample != null
                        && currentWeightSample.Reading
                        < this.RepeatTestSettings.TestWeight - new Weight(this.RepeatTestSettings.TestWeight.Gram * DeflectionFactorUnload))
                    {
                        this.State = RepeatabilityState.AwaitingWithoutTestWeight;
                        this.RepCombTestResult.SetNextMeasurement();
                    }

                    break;

                // Unload check after an undo: the same threshold applies, but the state returns to
                // load detection without opening a new cycle.
                case RepeatabilityState.AwaitingTestWeightUnloadUndo:
                    if (this.ErrorState == ErrorState.NoError
                        && currentWeightSample != null
                        && currentWeightSample.Reading
                        < this.RepeatTestSettings.TestWeight - new Weight(this.RepeatTestSettings.TestWeight.Gram * DeflectionFactorUnload))
                    {
                        this.State = RepeatabilityState.AwaitingTestWeightLoad;
                    }

                    break;

                // After an undo, the state waits for the reading to come back into the zero range
                // before asking for the empty-pan reading again.
                case RepeatabilityState.AwaitingTestWeightTakeoverRequestUndo:
                    if (isInZeroRange)
                    {
                        this.State = RepeatabilityState.AwaitingWithoutTestWeight;
                    }

                    break;

                case RepeatabilityState.AwaitingWithoutTestWeightUndo:
                    // After an undo, the state waits for a valid reading that is outside the load
                    // band, meaning the weight has been removed, before repeating the empty-pan
                    // step.
                    if (this.ErrorState == ErrorState.NoError && currentWeightSample != null && !isInLoadRange)
                    {
                        this.State = RepeatabilityState.AwaitingWithoutTestWeight;
                    }

                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight:
                    if (this.ErrorState == ErrorState.NoError)
                    {
                        // The timer is restarted from the full stabilization time only if it had
                        // time left; otherwise the takeover state resumes without restarting it.
                        if (this.StabilizationTimer.Counter > 0)
                        {
                            // Restart stabilization timer
                            this.StabilizationTimer.Initialize(this.RepCombTestSettings.StabilizationTime, 1000);
                        }

                        this.State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }

                    break;

                case RepeatabilityState.ReadyToFinish:
                    // Only a Finish request ends the activity; the weight is not read in this
                    // state.
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        this.State = RepeatabilityState.Finished;
                    }

                    break;
            }
        }

        /// <summary>
        /// Ends the stabilization timer in every case. The result is touched, and the state moved
        /// back, only when at least one measurement exists.
        /// </summary>
        public override void RunStateMachine_Undo()
        {
            this.StabilizationTimer.End();

            if (this.RepeatTestResult.ReadOnlyTestMeasurements.Any())
            {
                // The measurement is removed before the state switch below, so the Any() checks in
                // the switch see the list as it is after the undo. If the list is now empty, the
                // test returns to pan-empty confirmation.
                this.RepCombTestResult.Undo();

                switch (this.State)
                {
                    // While the empty-pan step is pending, the result is undone but the state is
                    // left as it is.
                    case RepeatabilityState.AwaitingWithoutTestWeight:
                    case RepeatabilityState.TakingWithoutTestWeightMeasurement:
                        break;
                    case RepeatabilityState.AwaitingTestWeightUnload:
                        this.State = RepeatabilityState.AwaitingTestWeightUnloadUndo;
                        break;
                    case RepeatabilityState.AwaitingTestWeightUnloadUndo:
                        this.State = this.RepeatTestResult.ReadOnlyTestMeasurements.Any()
                                         ? RepeatabilityState.AwaitingTestWeightTakeoverRequestUndo
                                         : RepeatabilityState.AwaitingPanEmptyConfirmation;
                        break;
                    case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                        this.State = this.RepeatTestResult.ReadOnlyTestMeasurements.Any()
                                         ? RepeatabilityState.AwaitingWithoutTestWeightUndo
                                         : RepeatabilityState.AwaitingPanEmptyConfirmation;
                        break;
                    case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                        this.State = this.RepeatTestResult.ReadOnlyTestMeasurements.Any()
                                         ? RepeatabilityState.AwaitingWithoutTestWeightUndo
                                         : RepeatabilityState.AwaitingPanEmptyConfirmation;
                        break;
                    case RepeatabilityState.AwaitingTestWeightLoad:
                        this.State = this.RepeatTestResult.ReadOnlyTestMeasurements.Any()
                                         ? RepeatabilityState.AwaitingTestWeightUnloadUndo
                                         : RepeatabilityState.AwaitingPanEmptyConfirmation;
                        break;
                    // Undoing during the empty-pan takeover goes back to waiting for the test
                    // weight load, which is the previous cycle's step.
                    case RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest:
                    case RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest2:
                        this.State = RepeatabilityState.AwaitingTestWeightLoad;
                        break;
                    // Undoing a finished test clears both verdicts and sends the operator back
                    // through unloading, so the last loaded reading can be taken again.
                    case RepeatabilityState.ReadyToFinish:
                        this.State = RepeatabilityState.AwaitingTestWeightUnloadUndo;
                        this.TestResultAbs = TestResult.Undetermined;
                        this.TestResultAba = TestResult.Undetermined;
                        break;
                }
            }
        }

        /// <summary>
        /// Undo is refused while the settings are still unconfirmed, and whenever the combined
        /// result reports that it cannot undo.
        /// </summary>
        public override bool CanUndo()
        {
            if (this.State == RepeatabilityState.AwaitingSettingsConfirmation)
            {
                return false;
            }

            if (!this.RepCombTestResult.CanUndo())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The two empty-pan takeover states are specific to this combined test, so TakeWeight
        /// queues the request for them here; every other state is handled by the base
        /// implementation.
        /// </summary>
        public override void TakeWeight()
        {
            if (this.State == RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest
                || this.State == RepeatabilityState.AwaitingWithoutTestWeightTakeoverRequest2)
            {
                this.AsyncReq = AsyncRequest.TakeWeight;
            }
            else
            {
                base.TakeWeight();
            }
        }
        #endregion

        #region RawWeighingBaseTestActivity

        /// <summary>
        /// Builds the test record. The record is finished even if building the content throws,
        /// because that exception is logged and swallowed. The customer report is written after the
        /// record is finished, and any failure there is ignored.
        /// </summary>
        protected override async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                // The record is keyed by the runtime type's full name, so each subclass gets its
                // own record identity.
                this.RecordService.StartRecord(this.GetType().FullName);
                this.RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
                // Status parts are appended in a fixed order: start balance status, start
                // adjustment status, then both statuses read from the balance at the end of the
                // test.
                this.RecordService.AppendPart(this.BalanceStartStatus);
                this.RecordService.AppendPart(this.AdjustmentStartStatus);
                this.RecordService.AppendPart(
                    await RecordHelper.GetBalanceStatusAtEndAsync(this.Balance, cancellationToken));
                this.RecordService.AppendPart(
                    await RecordHelper.GetAdjustmentStatusAtEndAsync(this.Balance, cancellationToken));

                FormattedResult formattedResult = new FormattedResult();

                // Settings block: each entry pairs a resource key with a value formatted for
                // display.
                formattedResult.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:TestWeightTitle",
                            Value = FormatWeight(this.RepeatTestSettings.TestWeight)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:ToleranceABA",
                            Value = FormatWeight(this.RepCombTestSettings.ToleranceAba)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:Toleranceabsolute",
                            Value = FormatWeight(this.RepCombTestSettings.Tolerance)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:StabilizationTime",
                            Value = this.RepAbaTestSettings.StabilizationTime + " " + Text.SecondUnit
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:NoOfNonReportedABAcycles",
                            Value = this.RepAbaTestSettings.NumberOfPretestsRequested.ToString()
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:NumberOfABAcycles",
                            Value = this.RepAbaTestSettings.NumberOfTestsRequested.ToString()
                        });
                // TranslatableParameter stores a key produced from the enum rather than display
                // text, so the value is translated later rather than here.
                formattedResult.AppendParameter(
                    new TranslatableParameter
                        {
                            Key = "Balance:Method_",
                            Value = EnumToTranslatableKey.GetKey(this.RepAbaTestSettings.MethodSelection)
                        });
                formattedResult.AppendParameter(
                    new TranslatableParameter
                        {
                            Key = "Balance:StartTimerOnWeightDetection",
                            Value = EnumToTranslatableKey.GetKey(this.RepAbaTestSettings.AutoStartSelection)
                        });

                formattedResult.AppendTitle(new Title { Key = "Balance:MeasurementResults" });
                // The header has eight column keys, and each row below supplies eight values in
                // the same order; changing one list requires changing the other.
                formattedResult.AppendTableHeader(
                    new TableHeaderRptAbaComb()
                        {
                            Keys = new[]
                                       {
                                           "Balance:Nr", "Balance:WithoutWeight", "Balance:AReading",
                                           "Balance:BReading", "Balance:DifferenceAbsolute", "Balance:Difference",
                                           "Balance:Timestamp", "Balance:CellTemperature"
                                       }
                        });

                // Each measurement is cast to the combined measurement type. A measurement of any
                // other type throws here, and that exception is caught and logged by the
                // surrounding catch.
                foreach (RepeatabilityBaseMeasurement measurement in this.RepeatTestResult.ReadOnlyTestMeasurements)
                {
                    ExternalRepeatabilityCombinedTestMeasurement testMeasurement =
                        (ExternalRepeatabilityCombinedTestMeasurement)measurement;

                    formattedResult.AppendTableRow(
                        new TableRowRptAbaComb()
                            {
                                Values = new[]
                                             {
                                                 measurement.SampleId,
                                                 testMeasurement.WithoutWeight != null
                                                     ? FormatWeight(testMeasurement.WithoutWeight.Reading)
                                                     : "",
                                                 testMeasurement.AReading != null
                                                     ? FormatWeight(testMeasurement.AReading?.Reading)
                                                     : "",
                                                 testMeasurement.BReading != null
                                                     ? FormatWeight(testMeasurement.BReading?.Reading)
                                                     : "",
                                                 testMeasurement.DifferenceAbsolute != null
                                                     ? FormatWeight(testMeasurement.DifferenceAbsolute)
                                                     : "",
                                                 testMeasurement.Difference != null
                                                     ? FormatWeight(testMeasurement.Difference)
                                                     : "",
                                                 measurement.Timestamp?.ToString("T"),
                                                 testMeasurement.IsTemperatureNa
                                                     ? Text.ResourceManager.GetString("NA")
                                                     : $"{testMeasurement.Temperature:#.00}°C"
                                             }
                            });
                }

                formattedResult.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
                // A parameter with an empty value acts as a subheading for the absolute block that
                // follows.
                formattedResult.AppendParameter(new Parameter { Key = "Balance:AbsoluteRepeatability", Value = "" });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:Mean",
                            Value = FormatWeight(this.RepCombTestResult.MeanDifferenceAbsolute)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:Min",
                            Value = FormatWeight(this.RepCombTestResult.MinDifferenceAbsolute)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:Max",
                            Value = FormatWeight(this.RepCombTestResult.MaxDifferenceAbsolute)
                        });

                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:StandardDeviationAbsolute",
                            Value = FormatWeight(this.RepCombTestResult.StandardDeviationAbsolute)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:Tolerance",
                            Value = FormatWeight(this.RepCombTestResult.Tolerance)
                        });
                formattedResult.AppendParameter(
                    new TranslatableParameter
                        {
                            Key = "Balance:TestResult",
                            Value = EnumToTranslatableKey.GetKey(
                                (this.Result == ExecutorResult.Failed) ? TestResult.Timeout : this.RepCombTestResult.TestResultAbsolute)
                        });

                // A parameter with an empty key and value inserts a blank spacer line between the
                // absolute block and the A-B-A block.
                formattedResult.AppendParameter(new Parameter { Key = "", Value = "" });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:RepeatabilityABA", Value = "" });

                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:MeanOfDifferences",
                            Value = FormatWeight(this.RepAbaTestResult.MeanDifference)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:MinOfDifferences",
                            Value = FormatWeight(this.RepAbaTestResult.MinDifference)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:MaxOfDifferences",
                            Value = FormatWeight(this.RepAbaTestResult.MaxDifference)
                        });

                // RepeatTestResult and RepCombTestResult are the same object, so this is the A-B-A
                // standard deviation of the combined result.
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:StandardDeviationABA",
                            Value = FormatWeight(this.RepeatTestResult.StandardDeviation)
                        });
                formattedResult.AppendParameter(
                    new Parameter
                        {
                            Key = "Balance:Tolerance",
                            Value = FormatWeight(this.RepAbaTestResult.ToleranceAba)
                        });
                formattedResult.AppendParameter(
                    new TranslatableParameter
                        {
                            Key = "Balance:TestResult",
                            Value = EnumToTranslatableKey.GetKey(
                                (this.Result == ExecutorResult.Failed) ? TestResult.Timeout : this.RepeatTestResult.TestResult)
                        });

                this.RecordService.AppendPart(formattedResult);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            // Called outside the try block, so the record is closed even when building its content
            // failed.
            this.RecordService.FinishRecord(null);

            if (this._needsCustomerReportEntry)
            {
                try
                {
                    this.CreateCustomerReportEntry();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds one report section with three tables: settings, per-cycle results and overall
        /// verdicts, and hands it to the handler. Callers reach it only when
        /// _needsCustomerReportEntry is true, so the handler is non-null.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            // Create main section for the report item
            Section mainSection = this.CreateReportSection();

            // Create table with test parameters
            ICustomerReportItem testParameters = TableBuilder.createTable(
                                       ReportItemId.TestSettingsId.ToString(),
                                       Text.TestSettingsTitle,
                                       Text.Values);

            TableBuilder.addDataRowToTable((Table)testParameters, "", Text.Testload, FormatWeight(this.RepeatTestSettings.TestWeight));
            TableBuilder.addDataRowToTable(
                (Table)testParameters,
                "",
                Text.StabilizationTime,
                this.RepAbaTestSettings.StabilizationTime + " " + Text.SecondUnit);

            mainSection.addChild(ref testParameters);

            // create a result table
            ICustomerReportItem resultTable = TableBuilder.createTable(
                                    ReportItemId.ResultsId.ToString(),
                                    Text.Measurements,
                                    Text.NoLoad,
                                    Text.Testload,
                                    Text.DeviationAbsolute,
                                    Text.DeviationAba);
            // Metadata value for the report consumer is twice the requested pretest count, so 3
            // pretests give "6".
            resultTable.addMetaData("AddtionalPreWeighingRows", (this.RepAbaTestSettings.NumberOfPretestsRequested * 2).ToString());

            // print out the results
            foreach (ExternalRepeatabilityCombinedTestMeasurement measurement in this.RepeatTestResult.ReadOnlyTestMeasurements)
            {
                TableBuilder.addDataRowToTable(
                    (Table)resultTable,
                    "",
                    measurement.SampleId,
                    measurement.WithoutWeight != null ? FormatWeight(measurement.WithoutWeight.Reading) : string.Empty,
                    measurement.AReading != null ?
                        FormatWeight(measurement.AReading?.Reading) :
                        measurement.BReading != null ? FormatWeight(measurement.BReading?.Reading) :
                        string.Empty,
                    measurement.DifferenceAbsolute != null
                        ? FormatWeight(measurement.DifferenceAbsolute)
                        : string.Empty,
                    measurement.Difference != null ? FormatWeight(measurement.Difference) : string.Empty);
            }

            mainSection.addChild(ref resultTable);

            // Create and fill table with overall results
            ICustomerReportItem overallResult = TableBuilder.createTable(
                                      ReportItemId.OverallResultsId.ToString(),
                                      Text.OverallResultsTitle,
                                      Text.AbsoluteCertificate,
                                      Text.AbaCertificate);
            // Each overall row has a label followed by an absolute value and an A-B-A value,
            // matching the two certificate columns. This row's label is a fixed string.
            TableBuilder.addDataRowToTable(
                (Table)overallResult,
                "",
                "Std. deviation",
                FormatWeight(this.RepCombTestResult.StandardDeviationAbsolute),
                FormatWeight(this.RepeatTestResult.StandardDeviation));
            TableBuilder.addDataRowToTable(
                (Table)overallResult,
                "",
                Text.ManufacturerSpecification,
                FormatWeight(this.RepCombTestResult.Tolerance),
                FormatWeight(this.RepAbaTestResult.ToleranceAba));
            // Verdicts are reduced to Yes or No; any result other than Passed, including
            // Undetermined, prints No.
            TableBuilder.addDataRowToTable(
                (Table)overallResult,
                "",
                Text.SpecificationMet,
                this.RepCombTestResult.TestResultAbsolute == TestResult.Passed ? Text.Yes : Text.No,
                this.RepeatTestResult.TestResult == TestResult.Passed ? Text.Yes : Text.No);
            mainSection.addChild(ref overallResult);

            this._customerReportFileHandler.AddDataToFile(mainSection);
        }

        /// <summary>
        /// Base reset runs first, then both verdicts are cleared to Undetermined, which raises
        /// change notifications for each.
        /// </summary>
        protected override void PreResetInternal()
        {
            base.PreResetInternal();

            this.TestResultAbs = TestResult.Undetermined;
            this.TestResultAba = TestResult.Undetermined;
        }

        /// <summary>
        /// On cancel, only a header section carrying the current Result is written, with no tables;
        /// the method itself completes synchronously.
        /// </summary>
        protected override Task OnCancelAsync()
        {
            if (this._needsCustomerReportEntry)
            {
                Section canceledTestSection = this.CreateReportSection();
                this._customerReportFileHandler.AddDataToFile(canceledTestSection);
            }

            return Task.FromResult(0);
        }
        #endregion

        /// <summary>
        /// Section header from TestType, TestName and the current Result as text. OnCancelAsync and
        /// CreateCustomerReportEntry both use it, so both sections carry the same header fields.
        /// </summary>
        private Section CreateReportSection()
        {
            return new Section(
                       this.TestType,
                       this.TestName,
                       this.Result.ToString());
        }

        #endregion
    }
}
