/*
 * Runs an eccentricity test on a mass comparator. A polled state machine asks the operator to load
 * the test weight alternately at the center and at four off-center pan positions, stores one
 * stable reading per position, and ends by writing a record and, optionally, a customer report
 * entry. RunAsync calls RunStateMachine every 200 ms until the state reaches Finished or a Reset
 * or Finish request arrives. Public methods such as TakeWeight and Finish only set AsyncRequest,
 * which the next poll reads and clears. The stabilization timer feeds back into the machine by
 * calling TakeWeight when its countdown ends. OnInitializeAsync loads the specification and sizes
 * the result before activation and the test run.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Test.Eccentricity.MC
{
    using PRIRONOR.Lars3.Activity;
    using PRIRONOR.Lars3.Balance.BaseClasses;
    using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
    using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
    using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC;
    using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Balance.Record;
    using PRIRONOR.Lars3.Balance.Specification;
    using PRIRONOR.Lars3.Balance.Weighing;
    using PRIRONOR.Lars3.Connector;
    using PRIRONOR.Lars3.CustomerReportFunctions;
    using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
    using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
    using ReportHelper = PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
    using PRIRONOR.Lars3.Localization;
    using PRIRONOR.Lars3.Record;
    using PRIRONOR.Lars3.Style.Converter;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using AsyncRequest = PRIRONOR.Lars3.Balance.AsyncRequest;
    using ExecutorResult = PRIRONOR.Lars3.ExecutorResult;
    using FormattedResult = PRIRONOR.Lars3.Record.FormattedResult;
    using ReportItemId = PRIRONOR.Lars3.ReportItemId;
    using TableHeader = PRIRONOR.Lars3.Record.TableHeader;
    using TableRow = PRIRONOR.Lars3.Record.TableRow;
    using Text = PRIRONOR.Lars3.Balance.Properties.Text;
    using Title = PRIRONOR.Lars3.Record.Title;

#pragma warning disable OPT006 // Invalid semanticModel

    /// <summary>
    /// Test activity model for measurement of eccentricity errors for mass comparators
    /// </summary>
    public class McEccentricityTestActivity : EccentricityBaseActivity
    {
        /// <summary>
        /// Relative part of the test weight used to detect the load and zero ranges
        /// </summary>
        private const decimal Deflection = 0.1M;

        /// <summary>
        /// StabilizationTimer to stop taking the weight until balance is stable
        /// </summary>
        private readonly StabilizationTimer _stabilizationTimer = new StabilizationTimer();

        /// <summary>
        /// core with basic instruction to interface with the instrument
        /// </summary>
        private readonly ICore _core;
        /// <summary>
        /// Used once per activation, as the first source of the approved-model flag before the
        /// balance itself is asked.
        /// </summary>
        private readonly IBalanceInfo _balanceInfo;
        /// <summary>
        /// Set in OnActivatedAsync. When false, each poll also reads the load-cell temperature so
        /// it can be stored with every measurement; when true, no temperature is read and
        /// measurements carry none.
        /// </summary>
        private bool _isApprovedModel;
        /// <summary>
        /// Optional; null means no customer report is written. _needsCustomerReportEntry is derived
        /// from it once so later code tests a flag instead of the handler.
        /// </summary>
        private readonly ICustomerReportFileHandler _customerReportFileHandler;
        private readonly bool _needsCustomerReportEntry;

        /// <summary>
        /// Tracks the state at the time of an overload to be able to return to that state afterwards
        /// </summary>
        private EccentricityState _currentStateDuringOverload;

        /// <summary>
        /// Initializes a new instance of the <see cref="McEccentricityTestActivity"/> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="balance">The balance.</param>
        /// <param name="balanceInfo">The balance instance.</param>
        /// <param name="core">The core.</param>
        /// <param name="balanceModeManager">mode manager for balance</param>
        /// <param name="weightProvider">Provider for weight values</param>
        /// <param name="testSpecificationProvider">Provides test specification</param>
        /// <param name="customerReportFileHandler">Provides the ability to write to a customer report file</param>
        public McEccentricityTestActivity(
            PRIRONOR.Lars3.Record.IRecordService recordService,
            IBalance balance,
            IBalanceInfo balanceInfo,
            ICore core,
            IBalanceModeManager balanceModeManager,
            PRIRONOR.Lars3.Balance.Weighing.IWeightProvider weightProvider,
            PRIRONOR.Lars3.Balance.Specification.ITestSpecificationProvider testSpecificationProvider,
            PRIRONOR.Lars3.ICustomerReportFileHandler customerReportFileHandler = null)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider)
        {
            // Both dependencies are required because activation reads the approved-model flag from
            // balanceInfo and initialization refuses to run unless core reports a connection.
            if (balanceInfo == null)
            {
                throw new ArgumentNullException("balanceInfo");
            }

            if (core == null)
            {
                throw new ArgumentNullException("core");
            }

            this._balanceInfo = balanceInfo;
            this._core = core;
            // The flag is fixed at construction, so a handler cannot be added later; every
            // customer report path checks this flag before touching the handler.
            this._needsCustomerReportEntry = customerReportFileHandler != null;
            this._customerReportFileHandler = customerReportFileHandler;
            // Tags every entry this handler writes as a mass comparator test; the null-conditional
            // call skips it when no handler was passed.
            this._customerReportFileHandler?.SetActTypeOfCustomerReport(TypeOfReport.MassComparatorTest);
        }

        /// <summary>
        /// Gets the name of this activity.
        /// </summary>
        public override string Name
        {
            // The displayed name comes from the localized text resources, so it follows the UI
            // language.
            get { return Text.ExternalEccentricityTestTitle; }
        }

        /// <summary>
        /// Gets the test result.
        /// </summary>
        public override IEccentricityBaseResult EccentricityResult
        {
            // Lazily creates the result on first access and stores it in BaseResult, so later
            // reads and the base class share the same instance.
            get { return this.BaseResult ?? (this.BaseResult = new McEccentricityTestResult()); }
        }

        /// <summary>
        /// Gets the test settings.
        /// </summary>
        public override IEccentricityBaseSettings Settings
        {
            // Lazily creates the settings and stores them in BaseSettings, the same way as
            // EccentricityResult.
            get { return this.BaseSettings ?? (this.BaseSettings = new McEccentricityTestSettings()); }
        }

        /// <summary>
        /// Gets the Mc Test result.
        /// </summary>
        public McEccentricityTestResult McEccTestResult
        {
            // A typed view of EccentricityResult. The cast holds because EccentricityResult
            // creates a McEccentricityTestResult whenever BaseResult is still empty.
            get { return (McEccentricityTestResult)this.EccentricityResult; }
        }

        /// <summary>
        /// Gets the Mc Test settings.
        /// </summary>
        public McEccentricityTestSettings McEccTestSettings
        {
            // A typed view of Settings, backed by the same lazily created object, so
            // McEccTestSettings.TestWeight and Settings.TestWeight read the same value.
            get { return (McEccentricityTestSettings)this.Settings; }
        }

        /// <summary>
        /// Gets the value of the counter of the Stabilization Timer of Mc test
        /// </summary>
        public int StabilizationTimeCounter
        {
            // Exposes the countdown value. Its changes are announced as a "State" change by
            // _stabilizationTimer_PropertyChanged rather than under this property's name.
            get { return this._stabilizationTimer.Counter; }
        }

        /// <summary>
        /// Checks if any parameters have been changed
        /// </summary>
        public override bool HasUnsavedData
        {
            // Reports unsaved data in two cases: settings edited by the user, or a first
            // measurement holding a test weight weighing that differs from the default Weight.
            // With no measurements at all, and no edited settings, nothing is unsaved.
            get
            {
                if (McEccTestSettings.HasModifications)
                {
                    return true;
                }

                if (!BaseResult.TestMeasurements.Any())
                {
                    return false;
                }

                return BaseResult.TestMeasurements.First().TestWeightWeighing != default(Weight);
            }
        }

        /// <summary>
        /// Initializes this activity for execution.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>
        /// A <see cref="Task"/> representing the asynchronous operation.
        /// </returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Initialization fails fast without a live instrument connection instead of starting a
            // test that could not read weights.
            if (this._core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // Clears any request left over from a previous run so the first poll does not act on
            // it.
            this.AsyncRequest = AsyncRequest.None;
            this.PendingIssueProvider.ClearIssues();

            try
            {
                // The specification is loaded before the defaults are applied, so the defaults
                // come from the freshly loaded specification. An unsupported unit in it is
                // rethrown as an InvalidOperationException carrying a localized message.
                this.McEccTestSettings.Specification = await TestSpecificationProvider.GetMcEccentricitySpecification(cancellationToken);
                this.McEccTestSettings.ResetToDefaults();
            }
            catch (UnsupportedUnitException e)
            {
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            this.McEccTestSettings.ResetToDefaults();
            // Sizes the result for the tolerance and the number of measurements requested by the
            // current settings; RunStateMachine compares the finished count against that same
            // number.
            this.McEccTestResult.Reset(this.McEccTestSettings.Tolerance, this.McEccTestSettings.NumberOfTestsRequested);
            // The base initialization runs last, after settings and result are ready.
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Activates this activity and starts its execution.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to observe.</param>
        /// <returns>
        /// A <see cref="Task"/> representing the asynchronous operation.
        /// </returns>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The cached flag from balanceInfo is tried first; the balance is queried only when
            // that flag is false.
            this._isApprovedModel = this._balanceInfo.IsApprovedModel;
            if (!this._isApprovedModel)
            {
                try
                {
                    this._isApprovedModel = await this.Balance.IsApprovedModel(cancellationToken);
                }
                catch (ConnectorException)
                {
                    // A connection failure here does not throw. It marks a system error and jumps
                    // straight to Finished; the check below then completes the activity after the
                    // base activation has run.
                    this.ErrorState = ErrorState.SystemError;
                    this.State = EccentricityState.Finished;
                }
                catch (Exception exception)
                {
                    // Any other failure is wrapped in an exception whose message asks the user to
                    // wait for the instrument.
                    throw new Exception(Text.InstrumentBusyInstruction, exception);
                }
            }

            // Handlers are subscribed and the state is reset only when activation has not already
            // failed into Finished.
            if (this.State != EccentricityState.Finished)
            {
                this.McEccTestResult.PropertyChanged += this._testResult_PropertyChanged;
                this._stabilizationTimer.PropertyChanged += this._stabilizationTimer_PropertyChanged;
                this.PendingIssueProvider.ClearIssues();
                this.Result = ExecutorResult.NotAvailable;
                this.ErrorState = ErrorState.Ok;
                this.State = EccentricityState.Initialized;
            }

            await base.OnActivatedAsync(cancellationToken);

            // This combination arises only from the connection failure above. RaiseCompleted lets
            // the host close the activity without ever running the test.
            if (this.State == EccentricityState.Finished && this.Result == ExecutorResult.NotAvailable && this.ErrorState == ErrorState.SystemError)
            {
                this.RaiseCompleted();
            }
        }

        /// <summary>
        /// Deactivates this activity and cancels its execution.
        /// </summary>
        protected override void OnDeactivate()
        {
            // Deactivation only resets the state. Result, settings and the event subscriptions
            // made in OnActivatedAsync stay in place.
            this.State = EccentricityState.Initialized;
        }

        /// <summary>
        /// Handles changes to the test result.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event data.</param>
        protected virtual void _testResult_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Republishes a change of the measurement list as a change of "Result", so bindings to
            // the result refresh when a measurement is added or undone.
            if (e.PropertyName == "TestMeasurements")
            {
                RaisePropertyChanged("Result");
            }
        }

        /// <summary>
        /// Changes depending on Counter of Stabilization Timer and finish of the Stabilization Timer
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event data.</param>
        private void _stabilizationTimer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each tick of the countdown is announced as a "State" change so views showing
            // StabilizationTimeCounter refresh. When the countdown ends, TakeWeight posts a
            // take-weight request; the state must then be one of the transfer states TakeWeight
            // accepts, or it throws.
            switch (e.PropertyName)
            {
                case "Counter":
                    RaisePropertyChanged("State");
                    break;

                case "IsFinished":
                    TakeWeight();
                    break;
            }
        }

        #region test activity

        /// <summary>
        /// Function performing the eccentricity test.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token used to cancel the task.</param>
        /// <returns>Returns a Task to implement the async method</returns>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Starting skips the weight read in RunStateMachine and waits for the ConfirmSettings
            // request.
            this.State = EccentricityState.Starting;
            try
            {
                // Reset and Finish requests are handled outside the state machine; Complete is
                // handled inside it through Finishing.
                while (this.State != EccentricityState.Finished && this.AsyncRequest != AsyncRequest.Reset && this.AsyncRequest != AsyncRequest.Finish)
                {
                    // One step per poll. Each step reads and clears AsyncRequest, then acts on the
                    // current state only, so a request sent in a state that ignores it is dropped.
                    await this.RunStateMachine(cancellationToken);

                    // Polling rate
                    await Task.Delay(200, cancellationToken);
                }

                // A normal end: Finishing handled the Complete request, wrote the record and set
                // Finished.
                if (this.State == EccentricityState.Finished)
                {
                    this.RaiseCompleted();
                    return;
                }

                if (this.AsyncRequest == AsyncRequest.Reset)
                {
                    // Reset discards changed settings; Finish keeps them and writes a record of
                    // the partial test first.
                    this.ResetSettingsToDefault();
                }
                else if (this.AsyncRequest == AsyncRequest.Finish)
                {
                    // An early finish still writes a record of the measurements taken so far.
                    await this.CreateRecord(cancellationToken);
                }

                // Both early exits clear the result but keep the current settings, then return to
                // Initialized so the test can be started again.
                this.ResetInternalKeepingSettings();
                this.State = EccentricityState.Initialized;
            }
            catch (Exception exception)
            {
                // Any failure, including cancellation, marks the run failed, reloads default
                // settings and returns to Initialized. Cancellation and connection loss are not
                // flagged as system errors, but the exception is always rethrown to the caller.
                this.Result = ExecutorResult.Failed;
                this.ResetInternal();
                this.State = EccentricityState.Initialized;
                if (!((exception is OperationCanceledException) || (exception is ConnectorException)))
                {
                    this.ErrorState = ErrorState.SystemError;
                }

                throw;
            }
        }

        /// <summary>
        /// Initializes a new pending measurement
        /// </summary>
        private void PrepareNewMeasurement()
        {
            // Positions are numbered from 1, so the new measurement takes the next free slot. For
            // example, with 2 finished measurements the pending one is position 3, a center
            // position according to GetPanLocation.
            this.McEccTestResult.SetNewMeasurement(this.BaseResult.NumberOfTestMeasurementsFinished + 1);
        }

        /// <summary>
        /// Returns the next state in which a weight transfer from the user is required
        /// </summary>
        /// <returns>Next load state to be reached</returns>
        private EccentricityState GetNextLoadState()
        {
            // The finished count picks the position. Even counts 0, 2, 4, 6 and 8 load the center;
            // counts 1, 3, 5 and 7 load left front, left rear, right rear and right front in turn.
            // Any higher count falls back to the center.
            switch (this.BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingLoadCenter;
                case 1:
                    return EccentricityState.AwaitingLoadLeftFront;
                case 2:
                    return EccentricityState.AwaitingLoadCenter;
                case 3:
                    return EccentricityState.AwaitingLoadLeftRear;
                case 4:
                    return EccentricityState.AwaitingLoadCenter;
                case 5:
                    return EccentricityState.AwaitingLoadRightRear;
                case 6:
                    return EccentricityState.AwaitingLoadCenter;
                case 7:
                    return EccentricityState.AwaitingLoadRightFront;
                case 8:
                    return EccentricityState.AwaitingLoadCenter;
                default:
                    return EccentricityState.AwaitingLoadCenter;
            }
        }

        /// <summary>
        /// Returns the next state in which the pan has to be removed by the user
        /// </summary>
        /// <returns>Next unload state to be reached</returns>
        private EccentricityState GetNextUnloadState()
        {
            // Called after a measurement has been stored, so count n names the position just
            // measured. For example, 1 means the first center reading, 2 the left front reading
            // and 9 the last center reading. Count 0 is not handled here; the Unload path sends it
            // to AwaitingZeroing instead.
            switch (this.BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 1:
                    return EccentricityState.RemovingLoadCenter;
                case 2:
                    return EccentricityState.RemovingLoadLeftFront;
                case 3:
                    return EccentricityState.RemovingLoadCenterSecond;
                case 4:
                    return EccentricityState.RemovingLoadLeftRear;
                case 5:
                    return EccentricityState.RemovingLoadCenterThird;
                case 6:
                    return EccentricityState.RemovingLoadRightRear;
                case 7:
                    return EccentricityState.RemovingLoadCenterFourth;
                case 8:
                    return EccentricityState.RemovingLoadRightFront;
                case 9:
                    return EccentricityState.RemovingLoad;

                default:
                    return EccentricityState.RemovingLoad;
            }
        }

        /// <summary>
        /// Returns the next state in which a timed weight measurement is done
        /// </summary>
        /// <returns>Next timed state to be reached</returns>
        private EccentricityState GetNextAwaitWeightTakeOverTimedState()
        {
            // Uses the same center and off-center order as GetNextLoadState, choosing the state
            // that shows the running countdown for that position.
            switch (this.BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingWeightTransferTimed;
                case 1:
                    return EccentricityState.AwaitingWeightTransferTimedLeftFront;
                case 2:
                    return EccentricityState.AwaitingWeightTransferTimed;
                case 3:
                    return EccentricityState.AwaitingWeightTransferTimedLeftRear;
                case 4:
                    return EccentricityState.AwaitingWeightTransferTimed;
                case 5:
                    return EccentricityState.AwaitingWeightTransferTimedRightRear;
                case 6:
                    return EccentricityState.AwaitingWeightTransferTimed;
                case 7:
                    return EccentricityState.AwaitingWeightTransferTimedRightFront;
                case 8:
                    return EccentricityState.AwaitingWeightTransferTimed;
                default:
                    return EccentricityState.AwaitingWeightTransferTimed;
            }
        }

        /// <summary>
        /// Returns the next state in which a weight measurement is done
        /// </summary>
        /// <returns>Next state in which a weight measurement is done</returns>
        private EccentricityState GetNextAwaitWeightTakeOverState()
        {
            // Uses the same order as GetNextLoadState, choosing the state that waits for the
            // operator's take-weight command at that position.
            switch (this.BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingWeightTransferCenter;
                case 1:
                    return EccentricityState.AwaitingWeightTransferLeftFront;
                case 2:
                    return EccentricityState.AwaitingWeightTransferCenter;
                case 3:
                    return EccentricityState.AwaitingWeightTransferLeftRear;
                case 4:
                    return EccentricityState.AwaitingWeightTransferCenter;
                case 5:
                    return EccentricityState.AwaitingWeightTransferRightRear;
                case 6:
                    return EccentricityState.AwaitingWeightTransferCenter;
                case 7:
                    return EccentricityState.AwaitingWeightTransferRightFront;
                case 8:
                    return EccentricityState.AwaitingWeightTransferCenter;
                default:
                    return EccentricityState.AwaitingWeightTransferCenter;
            }
        }

        /// <summary>
        /// Returns the next state in which a weight measurement is awaited
        /// </summary>
        /// <returns>Next state in which a weight measurement is awaited</returns>
        private EccentricityState GetNextAwaitingLoadStability()
        {
            // Uses the same order as GetNextLoadState, choosing the state in which the next stable
            // reading is captured for that position.
            switch (this.BaseResult.NumberOfTestMeasurementsFinished)
            {
                case 0:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                case 1:
                    return EccentricityState.AwaitingLoadStabilityLeftFront;
                case 2:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                case 3:
                    return EccentricityState.AwaitingLoadStabilityLeftRear;
                case 4:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                case 5:
                    return EccentricityState.AwaitingLoadStabilityRightRear;
                case 6:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                case 7:
                    return EccentricityState.AwaitingLoadStabilityRightFront;
                case 8:
                    return EccentricityState.AwaitingLoadStabilityCenter;
                default:
                    return EccentricityState.AwaitingLoadStabilityCenter;
            }
        }

        /// <summary>
        /// Runs the state machine.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token used to cancel the State machine</param>
        /// <returns>Returns a Task to implement the async method</returns>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is taken and cleared at once, so each request is handled in at most one
            // poll, and a request set during this poll's awaits waits for the next one.
            AsyncRequest request = this.AsyncRequest;
            this.AsyncRequest = AsyncRequest.None;

            // Test user unload
            if (request == AsyncRequest.Unload && this.McEccTestResult.TestMeasurements.Any())
            {
                this.BaseResult.UndoAddWeightSample();
                this.State = this.BaseResult.NumberOfTestMeasurementsFinished == 0 ? EccentricityState.AwaitingZeroing : this.GetNextUnloadState();
            }

            IWeightSample currentWeightSample = null;
            bool isInLoadRange = false;
            bool isInZeroRange = false;
            decimal? currentCellTemperature = null;

            // No weight is read while Starting or Finishing, so those states get null for the
            // sample and false for both range flags.
            if (this.State != EccentricityState.Finishing && this.State != EccentricityState.Starting)
            {
                currentWeightSample = await this.WeightProvider.GetCurrentWeight(cancellationToken);
                if (!this._isApprovedModel)
                {
                    try
                    {
                        decimal cellTemperature = await this.Balance.GetLoadCellTemperature(cancellationToken);
                        currentCellTemperature = cellTemperature;
                    }
                    catch (NullReferenceException)
                    {
                    }
                }

                // Checks run in a fixed order. A display unit other than None that differs from
                // the test unit wins over everything else. A missing reading or a load outside the
                // normal range counts as overload, except while waiting for pan removal. Only a
                // clean reading sets the two range flags; otherwise both stay false.
                if (currentWeightSample.DisplayUnit != Unit.None && currentWeightSample.DisplayUnit != this.McEccTestSettings.MeasurementUnit)
                {
                    this.ErrorState = ErrorState.NoUnitEccentricity;
                }
                else if ((currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal) && this.State != EccentricityState.AwaitingPanRemoval)
                {
                    this.ErrorState = ErrorState.Overload;
                }
                else
                {
                    this.ErrorState = ErrorState.Ok;
                    if (currentWeightSample.Reading != null)
                    {
                        // Load range is a band around the test weight whose width is Deflection
                        // times the test weight. For example, for a 200 g test weight the width
                        // passed is 20 g; how the band is laid out around 200 g is decided by
                        // Weight.IsInRange.
                        isInLoadRange = currentWeightSample.Reading.IsInRange(
                            this.McEccTestSettings.TestWeight,
                            new Weight(this.McEccTestSettings.TestWeight.Gram * Deflection));

                        // Zero range uses the same width as the load range, centered on zero. For
                        // a 200 g test weight, readings near 0 g within that 20 g width count as
                        // empty.
                        isInZeroRange = currentWeightSample.Reading.IsInRange(
                            Weight.Zero,
                            new Weight(this.Settings.TestWeight.Gram * Deflection));
                    }
                }
            }

            switch (this.State)
            {
                case EccentricityState.Starting:
                    if (request == AsyncRequest.ConfirmSettings)
                    {
                        // The result is sized again here from the settings the user has just
                        // confirmed, since these may differ from the values used at
                        // initialization.
                        this.BaseResult.Reset(this.McEccTestSettings.Tolerance, this.McEccTestSettings.NumberOfTestsRequested);

                        try
                        {
                            // While the mode manager works, its callback shows SettingToWeigh, and
                            // AwaitingPanRemoval once the mode is ready. If the switch is
                            // cancelled, the step ends and the state stays where the callback left
                            // it.
                            await this.BalanceModeManager.EnsureModeAsync(BalanceMode.Weighing, state =>
                            {
                                this.State = state == BalanceModeManagerState.Ready ? EccentricityState.AwaitingPanRemoval : EccentricityState.SettingToWeigh;
                            }, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }

                        // Balance and adjustment status are captured once, before the first load,
                        // and are written into the record as the start status.
                        await this.GetStatusAtStart(cancellationToken);
                        // A pending measurement is created only if none exists, so an existing one
                        // is kept rather than replaced.
                        if (this.McEccTestResult.PendingMeasurement == null)
                        {
                            this.PrepareNewMeasurement();
                        }

                        this.State = EccentricityState.AwaitingZeroing;
                    }

                    break;

                case EccentricityState.AwaitingZeroing:
                    if (request == AsyncRequest.ConfirmEmptyPan)
                    {
                        try
                        {
                            // A child token source lets zeroing be stopped on its own, and the
                            // registration forwards a cancellation of the run's token to it. While
                            // zeroing runs, the state shows StartDeviceZero.
                            using (this.SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                this.State = EccentricityState.StartDeviceZero;
                                using (cancellationToken.Register(this.SubTaskCancellationToken.Cancel))
                                {
                                    await this.Balance.SetBalanceToZeroAsync(this.SubTaskCancellationToken.Token);
                                }
                                this.State = EccentricityState.InTargetZero;
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A lost connection ends the test as an error and is rethrown, so
                            // RunAsync's handler resets everything and rethrows it in turn.
                            this.McEccTestResult.EccTestResult = EccTestResult.Error;
                            this.Result = ExecutorResult.Canceled;
                            this.State = EccentricityState.Finishing;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            // A zeroing timeout ends the test as cancelled; the record later shows
                            // the result as Cancelled.
                            this.McEccTestResult.EccTestResult = EccTestResult.Error;
                            this.Result = ExecutorResult.Canceled;
                            this.State = EccentricityState.Finishing;
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled zeroing is reported as failed, not cancelled, but still
                            // goes to Finishing so the record can be written.
                            this.McEccTestResult.EccTestResult = EccTestResult.Error;
                            this.Result = ExecutorResult.Failed;
                            this.State = EccentricityState.Finishing;
                        }
                    }

                    break;

                case EccentricityState.InTargetZero:
                    // Loading is only requested after the pan reads within the zero range and the
                    // reading is stable.
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        this.State = this.GetNextLoadState();
                    }

                    break;

                case EccentricityState.AwaitingLoadLeftFront:
                case EccentricityState.AwaitingLoadLeftRear:
                case EccentricityState.AwaitingLoadRightFront:
                case EccentricityState.AwaitingLoadRightRear:
                case EccentricityState.AwaitingLoadCenter:
                    // Loading at the position is detected by the reading entering the load range.
                    // With automatic start, the countdown begins at once; otherwise the machine
                    // waits for the operator's take-weight command.
                    if (isInLoadRange)
                    {
                        if (this.McEccTestSettings.AutoStartSelection == AutoStart.OnWeightInputDetection)
                        {
                            this._stabilizationTimer.Initialize(this.McEccTestSettings.StabilizationTime, 1000);
                            this.State = this.GetNextAwaitWeightTakeOverTimedState();
                        }
                        else
                        {
                            this.State = this.GetNextAwaitWeightTakeOverState();
                        }
                    }

                    break;

                case EccentricityState.AwaitingWeightTransferTimed:
                case EccentricityState.AwaitingWeightTransferTimedLeftFront:
                case EccentricityState.AwaitingWeightTransferTimedLeftRear:
                case EccentricityState.AwaitingWeightTransferTimedRightRear:
                case EccentricityState.AwaitingWeightTransferTimedRightFront:
                    // An overload during the countdown stops the timer and remembers the current
                    // timed state, so Interruption can return to it once the error clears.
                    if (this.ErrorState == ErrorState.Overload)
                    {
                        this._stabilizationTimer.Stop();
                        this._currentStateDuringOverload = this.State;
                        this.State = EccentricityState.Interruption;
                    }
                    else
                    {
                        // If the load leaves the range during the countdown, the timer stops and
                        // the operator is asked to load the same position again.
                        if (!isInLoadRange)
                        {
                            this._stabilizationTimer.Stop();
                            this.State = this.GetNextLoadState();
                        }

                        // A take-weight request is only acted on while the load is still in range.
                        else if (request == AsyncRequest.TakeWeight)
                        {
                            this.State = this.GetNextAwaitingLoadStability();
                        }
                    }

                    break;

                case EccentricityState.AwaitingWeightTransferLeftFront:
                case EccentricityState.AwaitingWeightTransferLeftRear:
                case EccentricityState.AwaitingWeightTransferRightFront:
                case EccentricityState.AwaitingWeightTransferRightRear:
                case EccentricityState.AwaitingWeightTransferCenter:
                    // Leaving the load range sends the operator back to loading. The take-weight
                    // check below runs afterwards in the same step, so a take-weight request sent
                    // in that poll still starts the countdown.
                    if (!isInLoadRange)
                    {
                        this.State = this.GetNextLoadState();
                    }

                    if (request == AsyncRequest.TakeWeight)
                    {
                        // In manual mode the take-weight command starts the countdown, and the
                        // reading is captured only after it ends.
                        this._stabilizationTimer.Initialize(this.McEccTestSettings.StabilizationTime, 1000);
                        this.State = this.GetNextAwaitWeightTakeOverTimedState();
                    }

                    break;

                case EccentricityState.AwaitingLoadStabilityLeftFront:
                case EccentricityState.AwaitingLoadStabilityLeftRear:
                case EccentricityState.AwaitingLoadStabilityRightRear:
                case EccentricityState.AwaitingLoadStabilityRightFront:
                case EccentricityState.AwaitingLoadStabilityCenter:
                    // The timer is ended every time this state is polled, so an expired or
                    // manually skipped countdown cannot fire again while waiting for stability.
                    this._stabilizationTimer.End();
                    // The first valid and stable reading in this step is stored, together with the
                    // temperature taken at the same moment.
                    if (this.ErrorState != ErrorState.Ok || !currentWeightSample.IsStable)
                    {
                        break;
                    }
                    this.McEccTestResult.SetPendingMeasurement(currentWeightSample, currentCellTemperature);
                    Beep(this.BaseResult.NumberOfTestMeasurementsFinished);
                    // While fewer measurements are finished than were requested, the operator
                    // removes the load and the next measurement is prepared. Once the count is
                    // reached, the overall pass or fail decides the executor result and the test
                    // moves on to Finishing.
                    if (this.BaseResult.NumberOfTestMeasurementsFinished < this.McEccTestSettings.NumberOfTestsRequested)
                    {
                        this.State = this.GetNextUnloadState();
                        this.PrepareNewMeasurement();
                    }
                    else
                    {
                        this.Result = this.BaseResult.TestResult == PRIRONOR.Lars3.Balance.BaseClasses.TestResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed;
                        this.State = EccentricityState.Finishing;
                    }

                    break;

                case EccentricityState.RemovingLoadCenter:
                case EccentricityState.RemovingLoadCenterSecond:
                case EccentricityState.RemovingLoadCenterThird:
                case EccentricityState.RemovingLoadCenterFourth:
                case EccentricityState.RemovingLoad:
                case EccentricityState.RemovingLoadLeftFront:
                case EccentricityState.RemovingLoadLeftRear:
                case EccentricityState.RemovingLoadRightRear:
                case EccentricityState.RemovingLoadRightFront:
                    // The load counts as removed once the reading leaves the load range, or drops
                    // to or below the test weight minus the deflection. For a 200 g test weight
                    // that is 180 g or less. Either way, the next position in the sequence is
                    // requested.
                    if (!isInLoadRange)
                    {
                        this.State = this.GetNextLoadState();
                    }

                    if (this.ErrorState == ErrorState.Ok && currentWeightSample != null && currentWeightSample.Reading <= this.Settings.TestWeight - new Weight(this.Settings.TestWeight.Gram * Deflection))
                    {
                        this.State = this.GetNextLoadState();
                    }

                    break;

                case EccentricityState.Interruption:
                    if (this.ErrorState == ErrorState.Ok)
                    {
                        // A countdown interrupted with time left restarts from the full
                        // stabilization time rather than resuming. For example, a 10 s countdown
                        // stopped at 4 s restarts at 10 s.
                        if (this._stabilizationTimer.Counter > 0)
                        {
                            this._stabilizationTimer.Initialize(this.McEccTestSettings.StabilizationTime, 1000);
                        }

                        this.State = this._currentStateDuringOverload;
                    }

                    break;

                case EccentricityState.Finishing:
                    // Finishing waits for the operator's confirmation, sent by Finish as a
                    // Complete request, before writing the record and ending the run.
                    if (request == AsyncRequest.Complete)
                    {
                        await this.CreateRecord(cancellationToken);
                        this.State = EccentricityState.Finished;
                    }

                    break;
            }
        }

        /// <summary>
        /// Gets balance and adjustment status at the start of the test
        /// </summary>
        /// <param name="cancellationToken">Cancellation token used to cancel the task.</param>
        protected virtual async Task GetStatusAtStart(CancellationToken cancellationToken)
        {
            // Both start statuses are kept in properties because CreateRecord appends them as the
            // first two parts of the record.
            this.BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(this.Balance, cancellationToken);
            this.AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(this.Balance, cancellationToken);
        }

        /// <summary>
        /// Resets test settings to the settings from DSM
        /// </summary>
        public override void ResetSettingsToDefault()
        {
            // Used by a Reset request and by ResetInternal. It replaces any values the user
            // changed since the specification was loaded.
            this.McEccTestSettings.ResetToDefaults();
        }

        /// <summary>
        /// Resets the internals.
        /// </summary>
        protected override void ResetInternal()
        {
            // A full reset also reloads the default settings; ResetInternalKeepingSettings keeps the current
            // settings.
            this.ResetSettingsToDefault();
            this.ResetInternalKeepingSettings();
        }

        /// <summary>
        /// Clears issues, measurements and the result, and resets the error state, but keeps the
        /// settings and leaves State alone; callers set the state themselves.
        /// </summary>
        private void ResetInternalKeepingSettings()
        {
            this.PendingIssueProvider.ClearIssues();
            // The result is sized from the current settings, so edited tolerance and measurement
            // count carry over into the next run.
            this.BaseResult.Reset(this.McEccTestSettings.Tolerance, this.McEccTestSettings.NumberOfTestsRequested);
            this.Result = ExecutorResult.NotAvailable;
            this.ErrorState = ErrorState.Ok;
        }

        /// <summary>
        /// Starts the weighing of test load when instrument prompts the operator to transfer the weight.
        /// Only usable when AutoWeighing is switched off
        /// </summary>
        public override void TakeWeight()
        {
            // Accepted in both the manual and the timed transfer states and in
            // AwaitingReherSettingTime; in any other state the call throws. The request itself is
            // handled on the next poll.
            if (this.State != EccentricityState.AwaitingWeightTransferCenter &&
                this.State != EccentricityState.AwaitingWeightTransferLeftFront &&
                this.State != EccentricityState.AwaitingWeightTransferLeftRear &&
                this.State != EccentricityState.AwaitingWeightTransferRightRear &&
                this.State != EccentricityState.AwaitingWeightTransferRightFront &&
                this.State != EccentricityState.AwaitingReherSettingTime &&
                this.State != EccentricityState.AwaitingWeightTransferTimed &&
                this.State != EccentricityState.AwaitingWeightTransferTimedLeftFront &&
                this.State != EccentricityState.AwaitingWeightTransferTimedLeftRear &&
                this.State != EccentricityState.AwaitingWeightTransferTimedRightRear &&
                this.State != EccentricityState.AwaitingWeightTransferTimedRightFront)
            {
                throw new InvalidOperationException();
            }

            this.AsyncRequest = AsyncRequest.TakeWeight;
        }

        /// <inheritdoc />
        public override void Finish()
        {
            // In Finishing the test is complete and Finish confirms it; before, it ends the test early.
            this.AsyncRequest = this.State == EccentricityState.Finishing ? AsyncRequest.Complete : AsyncRequest.Finish;
            // The timer is cleaned up after the request so no tick arrives for a finished
            // activity.
            this._stabilizationTimer.Cleanup();
        }

        /// <summary>
        /// Creates a record.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token used to cancel the task</param>
        /// <returns>Task for this method.</returns>
        private async Task CreateRecord(CancellationToken cancellationToken)
        {
            // Record parts are appended in a fixed order: start status, adjustment start status,
            // end status, adjustment end status, then the formatted settings, measurements and
            // overall result. The end statuses are read from the balance now, at record time.
            this.RecordService.StartRecord(this.GetType().FullName);
            this.RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
            this.RecordService.AppendPart(this.BalanceStartStatus);
            this.RecordService.AppendPart(this.AdjustmentStartStatus);
            this.RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(this.Balance, cancellationToken));
            this.RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(this.Balance, cancellationToken));
            FormattedResult result = new FormattedResult();
            // Plain parameters carry formatted values, while translatable parameters carry
            // resource keys for the record service to localize.
            result.AppendTitle(new Title
            {
                Key = "Balance:TestSettingsTitle"
            });

            result.AppendParameter(new Parameter
            {
                Key = "Balance:TestWeightTitle",
                Value = this.FormatWeight(this.McEccTestSettings.TestWeight)
            });

            result.AppendParameter(new Parameter
            {
                Key = "Balance:Tolerance",
                Value = this.FormatWeight(this.McEccTestSettings.Tolerance)
            });

            result.AppendParameter(new Parameter
            {
                Key = "Balance:StabilizationTime",
                Value = this.McEccTestSettings.StabilizationTime + " " + Text.SecondUnit
            });

            result.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:WeighingPanType",
                Value = this.McEccTestSettings.PanTypeSelection.GetKey()
            });

            result.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:StartTimerOnWeightDetection",
                Value = this.McEccTestSettings.AutoStartSelection.GetKey()
            });

            result.AppendTitle(new Title
            {
                Key = "Balance:MeasurementResults"
            });

            result.AppendTableHeader(new TableHeader
            {
                Keys = new[]
                {
                    "Balance:Measurement", 
                    "Balance:Center", 
                    "Balance:Offcenter", 
                    "Balance:Deviation", 
                    "Balance:Position",
                    "Balance:Timestamp", 
                    "Balance:CellTemperature"
                }
            });

            // Each measurement becomes a row. Center and off-center weights stay blank while they
            // still hold the default Weight. Deviation and pan location appear only on center rows
            // after the first, that is at positions 3, 5, 7 and 9.
            foreach (McEccentricityTestMeasurement measurement in this.BaseResult.TestMeasurements)
            {
                result.AppendTableRow(new TranslatableTableRow
                {
                    Values = new[]
                    {
                        measurement.Position.ToString(),
                        measurement.CenterWeight != default(Weight) ? this.FormatWeight(measurement.CenterWeight) : string.Empty,
                        measurement.OffCenterWeight != default(Weight) ? this.FormatWeight(measurement.OffCenterWeight) : string.Empty,
                        measurement.IsCenterPosition && measurement.Position > 1 ? this.FormatWeight(measurement.Deviation) : string.Empty,
                        measurement.IsCenterPosition && measurement.Position > 1 ? measurement.PanLocationKey : string.Empty,
                        measurement.Timestamp?.ToString(), 
                        !measurement.Temperature.HasValue ? "Balance:NA" : measurement.IsTemperatureNa ? "Balance:NA" : $"{measurement.Temperature:#.00}°C"
                    }
                });
            }

            result.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            result.AppendParameter(new Parameter
            {
                Key = "Balance:Tolerance",
                Value = this.FormatWeight(this.McEccTestSettings.Tolerance)
            });

            result.AppendParameter(new Parameter
            {
                Key = "Balance:Deviation",
                Value = this.FormatWeight(this.McEccTestResult.EccentricityDeviationAbs)
            });

            // A run ended by a zeroing timeout is recorded as Cancelled; any other run records the
            // result's own pass or fail.
            result.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:TestResult",
                Value = (this.Result == ExecutorResult.Canceled ? TestResult.Cancelled : this.BaseResult.TestResult).GetKey()
            });

            this.RecordService.AppendPart(result);
            this.RecordService.FinishRecord();
            // The customer report entry is written only after the record is finished, so a failure
            // in it cannot affect the record.
            if (this._needsCustomerReportEntry)
            {
                try
                {
                    this.CreateCustomerReportEntry();
                }
                catch (Exception)
                {
                    // ignore problems with customer report file
                }
            }
        }

        /// <summary>
        /// creates the customer report entry for the mass comparator test
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            // The entry is one section holding three tables: settings, measurements and overall
            // results. The section title carries the executor result as text.
            var reportSection = this.CreateReportSection();
            ICustomerReportItem settings = ReportHelper.TableBuilder.createTable(
                    ReportItemId.TestSettings.ToString(),
                    Text.TestSettingsTitle,
                    Text.Values);

            ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)settings,
                    string.Empty,
                    Text.Testload,
                    this.FormatWeight(this.McEccTestSettings.TestWeight));

            ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)settings,
                    string.Empty,
                    Text.StabilizationTime,
                    this.McEccTestSettings.StabilizationTime + " " + Text.SecondUnit);
            // The pan type is written as its display name, converted with the invariant culture,
            // while the record stores it as a translation key.
            var converter = new EnumToDisplayAttributeConverter();
            var panTypeText = converter.Convert(this.McEccTestSettings.PanTypeSelection, typeof(PanType), "Name", CultureInfo.InvariantCulture);
            ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)settings,
                    string.Empty,
                    Text.WeighingPanType,
                    (string)panTypeText);
            reportSection.addChild(ref settings);
            ICustomerReportItem measurements = ReportHelper.TableBuilder.createTable(
                    ReportItemId.Measurements.ToString(),
                    Text.Measurements,
                    Text.Values,
                    Text.Values);
            // Each measurement row gives the pan location name followed by the center and
            // off-center weights; as in the record, a weight that still holds the default Weight
            // is left blank.
            foreach (McEccentricityTestMeasurement measurement in this.BaseResult.TestMeasurements)
            {
                ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)measurements,
                    string.Empty,
                    this.GetPanLocation(measurement.Position),
                    measurement.CenterWeight != default(Weight) ? this.FormatWeight(measurement.CenterWeight) : string.Empty,
                    measurement.OffCenterWeight != default(Weight) ? this.FormatWeight(measurement.OffCenterWeight) : string.Empty);
            }

            reportSection.addChild(ref measurements);
            ICustomerReportItem overallResults = ReportHelper.TableBuilder.createTable(
                    ReportItemId.OverallResult.ToString(),
                    Text.OverallResultsTitle,
                    Text.Values);

            ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)overallResults,
                    string.Empty,
                    Text.EccentricityDeviation,
                    this.FormatWeight(this.McEccTestResult.EccentricityDeviationAbs));

            // The configured tolerance is written as the manufacturer specification, and the yes
            // or no answer below is based only on the result's pass or fail.
            ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)overallResults,
                    string.Empty,
                    Text.ManufacturerSpecification,
                    this.FormatWeight(this.McEccTestSettings.Tolerance));

            ReportHelper.TableBuilder.addDataRowToTable(
                    (Table)overallResults,
                    string.Empty,
                    Text.SpecificationMet,
                    this.BaseResult.TestResult == Lars3.Balance.BaseClasses.TestResult.Passed ? Text.Yes : Text.No);
            reportSection.addChild(ref overallResults);
            // The section is written only once it is fully built, so the file receives all three
            // tables together.
            this._customerReportFileHandler.AddDataToFile(reportSection);
        }

        /// <summary>
        /// Get the name of a pan position
        /// </summary>
        /// <param name="position">Position of the pan</param>
        /// <returns>Name of the pan position</returns>
        private string GetPanLocation(int position)
        {
            // Matches the numbering used by PrepareNewMeasurement: even positions 2 to 8 are the
            // four off-center spots, and every other position, including 1, 3, 5, 7 and 9, is the
            // center.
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

        private static void Beep(int sequence)
        {
            int frequency = 1174; // D note of the 6. octave

            // The tone depends on the measurement count; any count not listed, such as 0, 1 or 9,
            // keeps the default tone.
            switch (sequence)
            {
                case 2:
                case 8:
                    frequency = 880; // A note of the 5. octave
                    break;

                case 3:
                    frequency = 987; // H note of the 5. octave
                    break;

                case 4:
                    frequency = 739; // F# note of the 5. octave
                    break;

                case 5:
                case 7:
                    frequency = 783; // G note of the 5. octave
                    break;

                case 6:
                    frequency = 587; // D note of the 5. octave
                    break;
            }

            // Console.Beep blocks for the 500 ms of the tone, holding up that poll of the state
            // machine; the tone plays on Windows only.
            if (OperatingSystem.IsWindows())
            {
                Console.Beep(frequency, 500);
            }
        }

        protected override Task OnCancelAsync()
        {
            // add data to file for correctly hierarchy, even when the test is cancelled
            if (this._needsCustomerReportEntry)
            {
                // The section is written without child tables; its result text is whatever Result
                // holds at cancellation.
                Section reportSection = this.CreateReportSection();
                this._customerReportFileHandler.AddDataToFile(reportSection);
            }

            // Nothing is awaited here, so an already completed task is returned.
            return Task.FromResult(0);
        }

        /// <summary>
        /// creates top-level-node for the test
        /// </summary>
        private Section CreateReportSection()
        {
            // The section name is the Eccentricity value of MassComparatorTest as text, and the
            // executor result is passed as text alongside the localized title.
            return new Section(MassComparatorTest.Eccentricity.ToString(), Text.Eccentricity, this.Result.ToString());
        }

        #endregion test activity
    }

#pragma warning restore OPT006 // Invalid semanticModel
}
