/*
 * Runs a sensitivity test on a connected balance as a polled state machine: RunAsync saves the
 * balance and adjustment status, then calls RunStateMachine every 200 ms until the test is
 * finished, reset or repeated. The public methods ConfirmSettings, TakeWeight, Undo, Reset, Repeat
 * and Finish do not touch the balance; they store a request in the volatile AsyncRequest field,
 * which the next pass reads and clears. Each pass reads a weight sample, checks its unit and
 * validity and whether it lies near zero or near the reference weight, and moves State while
 * filling the empty-pan and test-weight weighings of the shared result object. Finishing or
 * repeating writes a record through the record service and, when the constructor with a report
 * handler was used, a customer report section.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using Section = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Section;
using Table = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Table;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test
{
    /// <summary>
    /// Central activity class for the sensitivity test activities.
    /// </summary>
    public class SensitivityTestBaseActivity : StartableActivity, IPendingIssueProvider
    {
        /// <summary>
        /// Factor applied to the reference weight to get the second argument of both IsInRange
        /// checks in RunStateMachine; for a 200 g reference weight it gives new Weight(80), used
        /// for the zero band and for the test-weight band alike.
        /// </summary>
        private const decimal TargetWeightTolerance = 0.4M;
        /// <summary>
        /// Backing field for Settings, created lazily on first access; derived classes may assign
        /// their own settings object here.
        /// </summary>
        protected SensitivityTestBaseSettings BaseSettings;
        /// <summary>
        /// A new instance starts waiting for the user to confirm the settings; RunAsync, Reset,
        /// Repeat and errors all return to this state.
        /// </summary>
        private SensitivityState _state = SensitivityState.AwaitingSettingsConfirmation;
        private ErrorState _errorState;

        /// <summary>
        /// Receives the record built in CreateRecord; the constructors reject null for this and
        /// every other service except core.
        /// </summary>
        protected readonly IRecordService RecordService;
        protected readonly IBalance Balance;
        protected readonly IBalanceModeManager BalanceModeManager;
        protected readonly ICore Core;
        /// <summary>
        /// Supplies the weight sample read at the start of each state machine pass through
        /// GetCurrentWeight.
        /// </summary>
        protected readonly IWeightProvider WeightProvider;
        /// <summary>
        /// Loaded once per initialization in OnInitializeSpecificationAsync and written into
        /// Settings.Specification.
        /// </summary>
        protected readonly ITestSpecificationProvider TestSpecificationProvider;
        /// <summary>
        /// Set only by the second constructor; it is used only when _needsCustomerReportEntry is
        /// true, so the first constructor leaves it null without harm.
        /// </summary>
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        /// <summary>
        /// One result object for the lifetime of the activity; it is reset rather than replaced, so
        /// the PropertyChanged subscription made in OnInitializeAsync keeps pointing at the live
        /// instance.
        /// </summary>
        private readonly SensitivityTestBaseResult _testResult = new SensitivityTestBaseResult();

        protected readonly PendingIssueProvider PendingIssueProvider = new PendingIssueProvider();
        /// <summary>
        /// Written by the public request methods, possibly from another thread, and read then
        /// cleared by RunStateMachine; volatile makes each write visible to the polling loop on its
        /// next pass.
        /// </summary>
        protected volatile AsyncRequest AsyncRequest;

        /// <summary>
        /// status before direct access to balance
        /// </summary>
        protected NamedRecordPart BalanceStartStatus;
        /// <summary>
        /// Captured in RunAsync before the loop together with BalanceStartStatus; CreateRecord
        /// appends both, so a record can only be built after RunAsync has set them.
        /// </summary>
        protected NamedRecordPart AdjustmentStartStatus;
        /// <summary>
        /// True only when the constructor that takes a customer report file handler was used;
        /// CreateRecord checks it before writing a report entry.
        /// </summary>
        private readonly bool _needsCustomerReportEntry;

        public override string Name => Text.ExternalSensitivityTestTitle;

        /// <summary>
        /// Settings of this instance.
        /// </summary>
        public virtual SensitivityTestBaseSettings Settings => BaseSettings ?? (BaseSettings = new SensitivityTestBaseSettings());

        /// <summary>
        /// Description of the gross test state 
        /// </summary>
        public SensitivityState State
        {
            // Read by the polling loop and by the public request methods to decide which requests
            // are allowed.
            get { return _state; }
            protected set
            {
                // Skipping unchanged values avoids raising PropertyChanged on every 200 ms pass
                // when the state machine assigns the same state again.
                if (value == _state) return;
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Results of this activity.
        /// </summary>
        public virtual SensitivityTestBaseResult SensitivityTestResult => _testResult;

        /// <summary>
        /// First test measurement with empty pan.
        /// </summary>
        public Weight EmptyPanWeighing => SensitivityTestResult.EmptyPanWeighing;

        /// <summary>
        /// First test measurement with test weight.
        /// </summary>
        public Weight TestWeightWeighing => SensitivityTestResult.TestWeightWeighing;

        /// <summary>
        /// Record key for the reference weight parameter; overridable so a derived test can label
        /// the nominal weight differently in CreateRecord.
        /// </summary>
        protected virtual string TestWeightKeyForRecord => "Balance:TestWeightNominalCmv";

        /// <summary>
        /// First test measurement difference.
        /// </summary>
        public virtual Weight Difference => _testResult.TestWeightWeighing != null && _testResult?.EmptyPanWeighing != null ? _testResult.TestWeightWeighing - _testResult.EmptyPanWeighing : null;

        /// <summary>
        /// First test measurement deviation.
        /// </summary>
        public virtual Weight Deviation => SensitivityTestResult.Deviation;

        /// <summary>
        /// Timestamps. The time of the test weight weighing.
        /// </summary>
        public virtual DateTime? Timestamp => SensitivityTestResult.TestWeightMeasurement?.Timestamp == null ? null : _testResult.TestWeightMeasurement?.Timestamp;


        /// <summary>
        /// Test result property.
        /// </summary>
        public TestResult TestResult => SensitivityTestResult.TestResult;

        /// <summary>
        /// TestWeight for sensitivity test.
        /// </summary>
        public virtual Weight TestWeight => Settings.ReferenceWeight;

        /// <summary>
        /// Error state property.
        /// </summary>
        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                // Same guard as State, so repeated assignments of the same error on each pass
                // raise no change notification.
                if (value == _errorState) return;
                _errorState = value;
                RaisePropertyChanged("ErrorState");
            }
        }

        /// <summary>
        /// Available weight classes.
        /// </summary>
        public IEnumerable<WeightClass> WeightClasses { get; } = Enum.GetValues(typeof(WeightClass)).Cast<WeightClass>();

        /// <summary>
        /// Builds an activity that writes only a record when finished; no customer report entry is
        /// created.
        /// </summary>
        public SensitivityTestBaseActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
        {
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (weightProvider == null) throw new ArgumentNullException(nameof(weightProvider));
            if (testSpecificationProvider == null) throw new ArgumentNullException(nameof(testSpecificationProvider));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            _needsCustomerReportEntry = false;

            Balance = balance;
            BalanceModeManager = balanceModeManager;
            Core = core;
            WeightProvider = weightProvider;
            TestSpecificationProvider = testSpecificationProvider;
            RecordService = recordService;
        }


        /// <summary>
        /// Builds an activity that also adds a customer report section after each record, so the
        /// extra handler must not be null.
        /// </summary>
        public SensitivityTestBaseActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICustomerReportFileHandler customerReportFileHandler)
        {
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (weightProvider == null) throw new ArgumentNullException(nameof(weightProvider));
            if (testSpecificationProvider == null) throw new ArgumentNullException(nameof(testSpecificationProvider));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (customerReportFileHandler == null) throw new ArgumentNullException(nameof(customerReportFileHandler));
            _needsCustomerReportEntry = true;

            Balance = balance;
            BalanceModeManager = balanceModeManager;
            Core = core;
            WeightProvider = weightProvider;
            TestSpecificationProvider = testSpecificationProvider;
            RecordService = recordService;
            _customerReportFileHandler = customerReportFileHandler;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The test needs a live balance connection; initialization stops here before any state
            // is cleared.
            if (Core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            // Drops any request left over from an earlier run so the first pass of the loop starts
            // with nothing pending.
            AsyncRequest = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();
           
            // Set specification to Settings also
            try
            {
                await OnInitializeSpecificationAsync(cancellationToken);
            }
            catch (UnsupportedUnitException e)
            {
                // A unit from the loaded specification that the activity cannot handle is reported
                // as an invalid operation with a localized message, keeping the original exception
                // as inner exception.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
            }

            // Runs after the specification is set, so the reset of settings and results starts
            // from the loaded specification's tolerance.
            OnInitializeReset();

            // Forwards result changes to this activity's bindings; the handler is attached on each
            // initialization.
            _testResult.PropertyChanged += _testResult_PropertyChanged;

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Overridable so a derived test can load a different specification; the base loads the
        /// sensitivity specification into Settings.
        /// </summary>
        protected virtual async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            Settings.Specification = await TestSpecificationProvider.GetSensitivitySpecification(cancellationToken);
        }

        protected virtual void OnInitializeReset()
        {
            ResetInternal();
        }

        /// <summary>
        /// Leaving the activity sends it back to the settings step; results and settings are left
        /// as they are.
        /// </summary>
        protected override void OnDeactivate()
        {
            State = SensitivityState.AwaitingSettingsConfirmation;
        }

        /// <summary>
        /// Re-raises the two weighing changes under the same property names, because
        /// EmptyPanWeighing and TestWeightWeighing on this class only wrap the result object and
        /// would not notify on their own.
        /// </summary>
        protected virtual void _testResult_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "EmptyPanWeighing":
                    RaisePropertyChanged("EmptyPanWeighing");
                    return;
                case "TestWeightWeighing":
                    RaisePropertyChanged("TestWeightWeighing");
                    break;
            }
        }

        /// <summary>
        /// Is processing unfinished?
        /// </summary>
        public override bool HasUnsavedData => (State == SensitivityState.AwaitingSettingsConfirmation) ? false : Settings.HasModifications || (_testResult.TestWeightMeasurement?.EmptyPanWeighing != null || _testResult.TestWeightMeasurement?.TestWeightWeighing != null);

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Marks the run as started; the first pass then waits in this state until
            // ConfirmSettings posts its request.
            State = SensitivityState.SettingsConfirmed;
            try
            {
                // Status at start is kept so CreateRecord can record the difference between the
                // balance configuration at start and at end.
                BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken); //save state for dsm diff 
                AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken); //save state for dsm diff

                // Polls until the test finishes or a Reset or Repeat request is seen;
                // RunStateMachine clears other requests itself, but these two are left for this
                // check because the loop condition reads the field after each pass.
                while ((State != SensitivityState.Finished) && (AsyncRequest != AsyncRequest.Reset) && (AsyncRequest != AsyncRequest.Repeat))
                {
                    await RunStateMachine(cancellationToken);
                    await Task.Delay(200, cancellationToken);
                }

                if (State == SensitivityState.Finished)
                {
                    // A finished test has already written its record and set Result inside
                    // RunStateMachine, so only completion is signalled here.
                    RaiseCompleted();
                    return;
                }
                else if (AsyncRequest == AsyncRequest.Reset)
                {
                    // A reset discards the measurement and returns settings to their defaults.
                    ResetInternal();
                }
                else if (AsyncRequest == AsyncRequest.Repeat)
                {
                    // Repeat writes a record for the measurement just taken, then clears the
                    // result and issues but keeps the current settings, unlike Reset.
                    await CreateRecord(cancellationToken);
                    Result = ExecutorResult.NotAvailable;
                    ErrorState = ErrorState.NoError;
                    PendingIssueProvider.ClearIssues();
                    _testResult.Reset(Settings.Tolerance);
                }
                // Both Reset and Repeat end the run in the settings step, so the next RunAsync
                // starts again with settings confirmation.
                State = SensitivityState.AwaitingSettingsConfirmation;
            }
            catch (Exception ex)
            {
                // Any failure marks the result failed and clears the measurement; cancellation is
                // not shown as a busy instrument, other exceptions are, and the exception is
                // rethrown either way.
                Result = ExecutorResult.Failed;
                ResetInternal();
                State = SensitivityState.AwaitingSettingsConfirmation;
                if (ex as OperationCanceledException == null)
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
        }

        /// <summary>
        /// Overridable source of the weight sample used by each pass of RunStateMachine.
        /// </summary>
        protected virtual async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }

        /// <summary>
        /// One pass of the test: consume the pending request, apply an undo if requested, read and
        /// classify the current weight, then act on the current State with the request and the two
        /// range flags.
        /// </summary>
        protected virtual async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is read once and cleared at once, so each request is acted on in at most
            // one pass and a button press is not repeated on later passes.
            var asyncRequest = AsyncRequest;
            AsyncRequest = AsyncRequest.None;
            // Undo removes the last weight sample; if that leaves the pending measurement without
            // an empty-pan weighing, a second sample is removed, and the machine waits for the
            // load again.
            if (asyncRequest == AsyncRequest.Undo && _testResult.TestWeightMeasurement != null)
            {
                _testResult.UndoAddWeightSample();
                if (_testResult.PendingMeasurement.EmptyPanWeighing == null)
                    _testResult.UndoAddWeightSample();
                State = SensitivityState.AwaitingLoad;
            }
            var currentWeight = await GetCurrentWeight(cancellationToken);
            // Both flags stay false in ReadyToFinish and SettingsConfirmed, because the weight is
            // only classified in the other states.
            var isInZeroRange = false;
            var isInTestWeightRange = false;
            if ((State != SensitivityState.ReadyToFinish) && (State != SensitivityState.SettingsConfirmed))
            {

                // A display unit of None is accepted; any other unit must match the measurement
                // unit in the settings or the pass only sets an error.
                if (currentWeight.DisplayUnit != Unit.None && currentWeight.DisplayUnit != Settings.MeasurementUnit)
                    ErrorState = ErrorState.WrongBalanceUnit;

                else
                {
                    // A missing reading or a load range other than Normal is an error, except
                    // while the balance mode is being switched.
                    if ((currentWeight.Reading == null || currentWeight.LoadRange != LoadRange.Normal)
                        && State !=SensitivityState.SwitchingMode)
                        ErrorState = ErrorState.NoValidWeight;

                    else
                    {
                        ErrorState = ErrorState.NoError;

                        if (currentWeight.Reading != null)
                        {
                            // Both bands use the same width; with a 200 g reference weight a
                            // reading is tested against zero with new Weight(80) and against 200 g
                            // with new Weight(80).
                            isInZeroRange = currentWeight.Reading.IsInRange(Weight.Zero, new Weight(TestWeight.Gram * TargetWeightTolerance));
                            isInTestWeightRange = currentWeight.Reading.IsInRange(TestWeight, new Weight(TestWeight.Gram * TargetWeightTolerance));
                        }
                    }
                }
            }

            switch (State)
            {
                case SensitivityState.SettingsConfirmed:
                    // Settings confirmation clears the result with the configured tolerance and
                    // switches the balance to user mode before weighing starts.
                    if (asyncRequest ==  AsyncRequest.ConfirmSettings)
                    {
                        _testResult.Reset(Settings.Tolerance);
                        // When the mode switch is cancelled the machine stays in the state set by
                        // the mode manager callback and does not move on.
                        if(await SwitchBalanceMode(cancellationToken))
                        {
                            if (isInZeroRange)
                                State = SensitivityState.AwaitingEmptyStability;
                            else
                                State = SensitivityState.AwaitingUnload;
                        }
                    }
                    break;
                case SensitivityState.AwaitingLoad:
                    // A load near the reference weight only enables the take-weight step; nothing
                    // is captured until the user requests it.
                    if (isInTestWeightRange)
                    {
                        State = SensitivityState.AwaitingWeightTakeoverRequest;
                    }
                    break;
                case SensitivityState.AwaitingWeightTakeoverRequest:
                    // Removing the weight again falls back to waiting for the load, even if a
                    // take-weight request arrived in the same pass.
                    if (!isInTestWeightRange)
                    {
                        State = SensitivityState.AwaitingLoad;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // A take-weight request on an unstable reading is remembered as a wait for
                        // stability, after which the weighing is captured without a further
                        // request.
                        if (!currentWeight.IsStable)
                            State = SensitivityState.AwaitingLoadStability;
                        else
                        {
                            // Capturing the test weight completes the measurement; clearing
                            // PendingMeasurement marks that no measurement is open any more.
                            _testResult.PendingMeasurement.SetTestWeightWeighing(currentWeight);
                            _testResult.PendingMeasurement = null;
                            State = SensitivityState.ReadyToFinish;
                            if (State != SensitivityState.ReadyToFinish)
                                _testResult.SetNewMeasurement(TestWeight, currentWeight.Reading.Decimals);
                        }
                    }
                    break;
                case SensitivityState.AwaitingLoadStability:
                    if (!isInTestWeightRange)
                    {
                        State = SensitivityState.AwaitingLoad;
                    }
                    else if (currentWeight.IsStable)
                    {
                        // Same capture as the take-weight request, reached once the reading has
                        // settled while still near the reference weight.
                        _testResult.PendingMeasurement.SetTestWeightWeighing(currentWeight);
                        _testResult.PendingMeasurement = null;
                        State = SensitivityState.ReadyToFinish;
                        if (State != SensitivityState.ReadyToFinish)
                            _testResult.SetNewMeasurement(TestWeight, currentWeight.Reading.Decimals);
                    }
                    break;
                case SensitivityState.AwaitingUnload:
                    // The pan counts as unloaded once the reading lies in the zero band; the
                    // empty-pan weighing is then taken on stability.
                    if (isInZeroRange)
                    {
                        State = SensitivityState.AwaitingEmptyStability;
                    }
                    break;
                case SensitivityState.AwaitingEmptyTakeoverRequest:
                    if (!isInZeroRange)
                    {
                        State = SensitivityState.AwaitingUnload;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // The empty-pan weighing is taken only on a stable reading; otherwise the
                        // machine waits for stability instead.
                        if (currentWeight.IsStable)
                        {
                            _testResult.PendingMeasurement.SetEmptyPanWeighing(currentWeight);
                            State = SensitivityState.AwaitingLoad;
                        }
                        else
                        {
                            State = SensitivityState.AwaitingEmptyStability;
                        }
                    }
                    break;
                case SensitivityState.AwaitingEmptyStability:
                    if (!isInZeroRange)
                    {
                        State = SensitivityState.AwaitingUnload;
                    }
                    else if (currentWeight.IsStable)
                    {
                        // Opens a new measurement for the reference weight with the reading's
                        // number of decimals if none is open, then stores the stable empty-pan
                        // reading in it.
                        if (_testResult.PendingMeasurement == null)
                            _testResult.SetNewMeasurement(TestWeight, currentWeight.Reading.Decimals);
                        _testResult.PendingMeasurement?.SetEmptyPanWeighing(currentWeight);
                        State = SensitivityState.AwaitingLoad;
                    }
                    break;
                case SensitivityState.ReadyToFinish:
                    // Finishing writes the record before the state changes, so the record exists
                    // when the loop in RunAsync sees Finished and raises completion.
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        await CreateRecord(cancellationToken);
                        State = SensitivityState.Finished;
                        // Only a passed test result maps to a passed executor result; every other
                        // test result counts as failed.
                        Result = _testResult.TestResult == TestResult.Passed
                                     ? ExecutorResult.Passed
                                     : ExecutorResult.Failed;
                    }
                    break;
            // These states take no action in the base class; a pass in them only updates the error
            // state from the weight check.
            case SensitivityState.AwaitingWeightTakeoverRequestTimed:
                break;
            case SensitivityState.AwaitingWithoutWeightTakeoverRequest:
                break;
            case SensitivityState.AwaitingWithoutWeightTakeoverRequestTimed:
                break;
            case SensitivityState.AwaitingWithoutWeightStability:
                break;
            case SensitivityState.AwaitingWeightTakeoverRequestNoValidWeight:
                break;
            }
        }
        /// <summary>
        /// Requests user mode and mirrors the mode manager's progress in State; returns false only
        /// when the switch is cancelled, other exceptions reach RunAsync.
        /// </summary>
        protected virtual async Task<bool> SwitchBalanceMode(CancellationToken cancellationToken)
        {
            bool bResult = true;
            try
            {
                await BalanceModeManager.EnsureModeAsync(BalanceMode.User, (state) => { State = (state == BalanceModeManagerState.SwitchingMode) ? SensitivityState.SwitchingMode : SensitivityState.AwaitingBalanceMode; }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                bResult = false;
            }
            return bResult;
        }
        public void ResetSettingsToDefault()
        {
            // Resets only the settings; results, state and issues are kept.
            Settings.ResetToDefaults();
        }

        /// <summary>
        /// Clears issues, settings, result and error state; the result is reset with the tolerance
        /// from the freshly reset settings, so the order of these steps matters.
        /// </summary>
        protected virtual void ResetInternal()
        {
            PendingIssueProvider.ClearIssues();
            Settings.ResetToDefaults();
            SensitivityTestResult.Reset(Settings.Tolerance);
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
        }

        /// <summary>
        /// Undo is offered only after the run has started and the current measurement holds an
        /// empty-pan weighing.
        /// </summary>
        public virtual bool CanUndo()
        {
            if (State == SensitivityState.AwaitingSettingsConfirmation)
                return false;

            if (SensitivityTestResult.TestWeightMeasurement == null)
               return false;

            return SensitivityTestResult.TestWeightMeasurement.EmptyPanWeighing != null;

        }

        public void Undo()
        {
            AsyncRequest = AsyncRequest.Undo;
        }

        /// <summary>
        /// Confirming posts a request for the state machine; declining is handled at once by
        /// returning to the settings step with default settings.
        /// </summary>
        public void ConfirmSettings(bool bConfirm)
        {
            if (bConfirm)
                AsyncRequest = AsyncRequest.ConfirmSettings;
            else
            {
                State = SensitivityState.AwaitingSettingsConfirmation;
                Settings.ResetToDefaults();
            }
        }

        public void ConfirmPanEmpty()
        {
            AsyncRequest = AsyncRequest.ConfirmPanEmpty;
        }

        public virtual void TakeWeight()
        {
            // Taking a weight is only valid while a takeover is awaited; in any other state the
            // call throws and no request is stored.
            if ((State != SensitivityState.AwaitingWeightTakeoverRequest)
                && (State != SensitivityState.AwaitingEmptyTakeoverRequest))
                throw new InvalidOperationException();
            AsyncRequest = AsyncRequest.TakeWeight;
        }

        public void Reset()
        {
            // The request ends a running loop; when the test has not started no loop reads it, so
            // the reset is done directly.
            AsyncRequest = AsyncRequest.Reset;
            //If we havent started the test the test will not be reset, so we do it manually here
            if (State == SensitivityState.AwaitingSettingsConfirmation)
                ResetInternal();
        }

        public void Repeat()
        {
            // Repeat and Finish are only allowed once both weighings are captured; the request is
            // then handled by RunAsync or RunStateMachine.
            if (State != SensitivityState.ReadyToFinish)
                throw new InvalidOperationException();
            AsyncRequest = AsyncRequest.Repeat;
        }

        public void Finish()
        {
            if (State != SensitivityState.ReadyToFinish)
                throw new InvalidOperationException();
            AsyncRequest = AsyncRequest.Finish;
        }

       
        #region IPendingIssueProvider
        /// <summary>
        /// Issue members forward to the shared PendingIssueProvider, which is cleared on
        /// initialize, reset and repeat.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<Issue> Issues => PendingIssueProvider.Issues;
        public bool HasWarnings => PendingIssueProvider.HasWarnings;
        public bool HasErrors => PendingIssueProvider.HasErrors;

        #endregion

        
        /// <summary>
        /// Create record entry
        /// </summary>
        protected virtual async Task CreateRecord(CancellationToken cancellationToken)
        {
            // Record parts are appended in this order: the status saved at start, the status read
            // now, then the formatted settings and results.
            RecordService.StartRecord(GetType().FullName);            
            RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
            RecordService.AppendPart(BalanceStartStatus); //DSM diff for customizing changes active, when activity was started
            RecordService.AppendPart(AdjustmentStartStatus);
            RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));//DSM diff for customizing changes since start of activity, get current status
            RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));
            // The formatted result holds three blocks: test settings, a table with one measurement
            // row, and the overall result.
            FormattedResult result = new FormattedResult();
            result.AppendTitle(new Title
                               {
                                   Key = "Balance:TestSettingsTitle"
                               });
            result.AppendParameter(new Parameter
                                   {
                                       Key = TestWeightKeyForRecord,
                                       Value = FormatWeight(Settings.ReferenceWeight)
                                   });
            result.AppendParameter(new TranslatableParameter
                                   {
                                       Key = "Balance:WeightClass",
                                       Value = EnumToTranslatableKey.GetKey(Settings.WeightClass)
                                   });
            // Hook placed between weight class and tolerance so a derived test can add the
            // conventional weight to the settings block.
            AddConventionalWeightForRecord(result);
            result.AppendParameter(new Parameter
                                   {
                                       Key = "Balance:Tolerance",
                                       Value = FormatWeight(Settings.Tolerance)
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
                                                    "Balance:Referenceweight",
                                                    "Balance:WithoutRefWeight",
                                                    "Balance:WithRefWeight",
                                                    "Balance:Difference",
                                                    "Balance:Deviation",
                                                    "Balance:Timestamp"
                                                }
                                     });
            result.AppendTableRow(new TableRow
                                  {
                                      Values = new[]
                                               {
                                                   "1",
                                                   FormatWeight(Settings.ReferenceWeight),
                                                   FormatWeight(EmptyPanWeighing),
                                                   FormatWeight(TestWeightWeighing),
                                                   FormatWeight(Difference),
                                                   FormatWeight(Deviation),
                                                   Timestamp == null ? Text.NA : Timestamp?.ToString("G")
                                               }
                                  });
            result.AppendTitle(new Title
                               {
                                   Key = "Balance:OverallResultsTitle"
                               });
            result.AppendParameter(new Parameter
                                   {
                                       Key = "Balance:SensitivityOffset",
                                       Value = FormatWeight(SensitivityTestResult.Deviation)
                                   });
            result.AppendParameter(new Parameter
                                   {
                                       Key = "Balance:Tolerance",
                                       Value = FormatWeight(Settings.Tolerance)
                                   });
            result.AppendParameter(new TranslatableParameter
                                   {
                                       Key = "Balance:TestResult",
                                       Value = EnumToTranslatableKey.GetKey(SensitivityTestResult.TestResult)
                                   });
            // The record is finished before the customer report is written, so a failure in the
            // report part cannot stop the record.
            RecordService.AppendPart(result);
            RecordService.FinishRecord(null);

            // create report
            if (_needsCustomerReportEntry)
            {
                // Any exception while building or saving the report entry is caught and discarded,
                // so CreateRecord still returns normally.
                try
                {
                    CreateCustomerReportEntry();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Writes Conventional Weight into the record
        /// </summary>
        /// <param name="formattedResult"></param>
        protected virtual void AddConventionalWeightForRecord(FormattedResult formattedResult)
        { }

        /// <summary>
        /// Builds one report section with three tables for settings, measurement results and
        /// overall result, and hands it to the report file handler.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            Section section = new Section("SE1Test", Text.ExternalSensitivityTestTitle);
            ICustomerReportItem settingsTable = TableBuilder.createTable("SE1Test_Settings", Text.TestSettingsTitle, Text.Values);
            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.NominalWeight, FormatWeight(Settings.ReferenceWeight));
            // The weight class is written with its enum name, while the test result below is
            // translated through the localization manager.
            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.WeightClass, Settings.WeightClass.ToString());
            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.ConventionalWeight, FormatWeight(Settings.ConventionalWeight));
            TableBuilder.addDataRowToTable((Table)settingsTable, "", Text.Tolerance, FormatWeight(Settings.Tolerance));
            section.addChild(ref settingsTable);

            ICustomerReportItem measResTable = TableBuilder.createTable("SE1Test_MeasResults",Text.MeasurementResults , Text.Values);
            // Reads the reference weight from the completed measurement, so a test-weight
            // measurement must exist when this runs.
            TableBuilder.addDataRowToTable((Table)measResTable, "", Text.Referenceweight, FormatWeight(SensitivityTestResult.TestWeightMeasurement.ReferenceWeight));
            TableBuilder.addDataRowToTable((Table)measResTable, "", Text.WithoutRefWeight, FormatWeight(EmptyPanWeighing));
            TableBuilder.addDataRowToTable((Table)measResTable, "", Text.WithRefWeight, FormatWeight(TestWeightWeighing));
            TableBuilder.addDataRowToTable((Table)measResTable, "", Text.Difference, FormatWeight(Difference));
            TableBuilder.addDataRowToTable((Table)measResTable, "", Text.Deviation, FormatWeight(Deviation));
            section.addChild(ref measResTable);

            ICustomerReportItem OAResTable = TableBuilder.createTable("SE1Test_OAResults", Text.OverallResultsTitle, Text.Values);
            TableBuilder.addDataRowToTable((Table)OAResTable, "", Text.SensitivityOffset, FormatWeight(SensitivityTestResult.Deviation));
            TableBuilder.addDataRowToTable((Table)OAResTable, "", Text.TestResult, LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SensitivityTestResult.TestResult)));
            section.addChild(ref OAResTable);

            _customerReportFileHandler.AddDataToFile(section);
        }

        /// <summary>
        /// Formats every weight in the measurement unit from the settings, so record and report use
        /// the same unit as the weight check in RunStateMachine.
        /// </summary>
        protected string FormatWeight(Weight weight)
        {
            return PRIRONOR.Lars3.Balance.Record.RecordHelper.FormatWeight(weight, Settings.MeasurementUnit);
        }
    }
}
