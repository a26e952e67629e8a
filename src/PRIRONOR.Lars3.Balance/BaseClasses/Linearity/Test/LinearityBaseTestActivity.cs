/*
 * A base for linearity tests: it loads a specification, then runs a state machine that derived
 * classes supply, and writes a record of the result. OnInitializeAsync requires a connected core,
 * loads the specification and sets up the test result. RunAsync then calls RunStateMachine every
 * 200 ms until the state is Finished or a Reset or Repeat request arrives. The public command
 * methods only store a request in AsyncReq, and the state machine reads it on its next pass.
 * InitializeRecord captures the balance status at the start, and CreateRecord combines it with the
 * status at the end, the settings and the measurements.
 */
namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    using PRIRONOR.Lars3.Activity;
    using PRIRONOR.Lars3.Balance.Specification;
    using PRIRONOR.Lars3.Balance.Weighing;
    using PRIRONOR.Lars3.Localization;
    using PRIRONOR.Lars3.Logging;
    using PRIRONOR.Lars3.Record;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// This is the base class for all linearity tests.
    /// </summary>
    public abstract class LinearityBaseTestActivity :
        PRIRONOR.Lars3.Activity.StartableActivity, IPendingIssueProvider
    {
        /// <summary>
        /// Static, so every instance shares one logger; CreateRecord sends its swallowed failures
        /// here.
        /// </summary>
        protected static readonly ILogger Logger = new Logger();

        /// <summary>
        /// Starts null and is created on first read of Testsettings; derived classes may assign
        /// their own settings type.
        /// </summary>
        protected LinearityBaseTestSettings _testSettings = null;

        /// <summary>
        /// Starts null, so a derived class must assign it before ResetInternal, the Repeat branch
        /// or CanUndo uses it.
        /// </summary>
        protected LinearityBaseTestResult LTestResult = null;
        private ErrorState _errorState;

        protected readonly IRecordService RecordService;
        protected readonly IBalance Balance;
        protected readonly ICore Core;
        protected readonly IBalanceModeManager BalanceModeManager;
        protected readonly PRIRONOR.Lars3.Balance.Weighing.IWeightProvider WeightProvider;
        protected readonly PRIRONOR.Lars3.Balance.Specification.ITestSpecificationProvider TestSpecificationProvider;

        /// <summary>
        /// Volatile because command methods write it from the caller's thread while the run loop
        /// reads it. It holds one request, so a newer call overwrites one the state machine has not
        /// yet handled.
        /// </summary>
        protected volatile AsyncRequest AsyncReq;

        /// <summary>
        /// Reset cancels it while a run is active; it stays null until a derived class creates it,
        /// hence the null-conditional call.
        /// </summary>
        protected System.Threading.CancellationTokenSource SubTaskCancellationToken;

        /// <summary>
        /// This constant influences the calculation of the deflection.
        /// </summary>
        protected const decimal DeflectionFactor = 0.4M;
        /// <summary>
        /// The idle state; HasUnsavedData treats it as having nothing to save, and OnDeactivate,
        /// the end of RunAsync and the error path return to it.
        /// </summary>
        private LinearityTestState _state = LinearityTestState.AwaitingSettingsConfirmation;

        protected readonly PendingIssueProvider PendingIssueProvider = new PendingIssueProvider();

        /// <summary>
        /// Filled by InitializeRecord and appended by CreateRecord, so the start status only
        /// reaches the record if InitializeRecord ran first.
        /// </summary>
        private NamedRecordPart _balanceStartStatus;
        private NamedRecordPart _adjustmentStartStatus;

        public abstract ILinearityTestResult LinTestResult { get; }

        /// <summary>
        /// Every dependency is required; the checks run in order, so with several nulls the
        /// exception names the first one checked, starting with balance.
        /// </summary>
        public LinearityBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, PRIRONOR.Lars3.Balance.Weighing.IWeightProvider weightProvider, PRIRONOR.Lars3.Balance.Specification.ITestSpecificationProvider testSpecificationProvider)
        {
            if (balance == null) { throw new ArgumentNullException("balance"); }
            if (core == null) { throw new ArgumentNullException("core"); }
            if (balanceModeManager == null) { throw new ArgumentNullException("balanceModeManager"); }
            if (weightProvider == null) { throw new ArgumentNullException("weightProvider"); }
            if (testSpecificationProvider == null) { throw new ArgumentNullException("testSpecificationProvider"); }
            if (recordService == null) { throw new ArgumentNullException("recordService"); }

            Balance = balance;
            this.Core = core;
            BalanceModeManager = balanceModeManager;
            this.WeightProvider = weightProvider;
            this.TestSpecificationProvider = testSpecificationProvider;
            RecordService = recordService;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Initialization fails before touching any state unless the core is connected.
            if (Core.CoreState != CoreState.Connected) { throw new ConnectionRequiredException(); }

            // Clears a leftover command and old issues so a new run does not act on a stale
            // request.
            AsyncReq = AsyncRequest.None;
            PendingIssueProvider.ClearIssues();

            try
            {
                // An unsupported unit is rethrown as InvalidOperationException with a localized
                // message, keeping the original as the inner exception.
                await OnInitializeSpecificationAsync(cancellationToken);
            }
            catch (PRIRONOR.Lars3.Balance.Weighing.UnsupportedUnitException ex)
            {
                throw new InvalidOperationException(PRIRONOR.Lars3.Balance.Properties.Text.UnitDefinedInDsmNotSupported, ex);
            }

            // Must follow the specification load, because unit and deviation decimals come from
            // it. The cast on the following line needs LinTestResult to be a
            // LinearityBaseTestResult, otherwise it throws InvalidCastException.
            LinTestResult.DisplayUnit = Testsettings.Specification.Unit;
            LinTestResult.SetDeviationDecimal(Testsettings.Specification.D1, Testsettings.Specification.D2);
            LinTestResult.WeightRange = Settings.TestWeight;
            ((LinearityBaseTestResult)LinTestResult).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_testResult_PropertyChanged);

            await base.OnInitializeAsync(cancellationToken);
        }

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        protected virtual async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            // The base version asks the provider for the linearity specification and stores it on
            // the settings; overrides can replace how it is obtained.
            Testsettings.Specification = await TestSpecificationProvider.GetLinearitySpecification(cancellationToken);
        }
        
        protected virtual LinearityBaseTestSettings Testsettings
        {
            // The first read creates default settings, and later reads return that same object
            // until the field is replaced.
            get { return _testSettings ?? (_testSettings = new LinearityBaseTestSettings()); }
        }
        /// <summary>
        /// Public read-only view of the same object that Testsettings returns.
        /// </summary>
        public ILinearityTestSettings Settings
        {
            get { return Testsettings; }
        }

        public override string Name
        {
            get { return "Linearity Base"; }
        }

        protected override void OnDeactivate()
        {
            // Deactivation puts the test back into the idle state; PropertyChanged is raised only
            // if the state actually differed.
            this.State = LinearityTestState.AwaitingSettingsConfirmation;
        }

        /// <summary>
        /// Information provided by the test activity about its current state.
        /// </summary>
        public LinearityTestState State
        {
            get
            {
                return _state;
            }
            protected set
            {
                // Skips assignment and notification when the value is unchanged, so listeners see
                // only real transitions.
                if (value == _state)
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged("State");
            }
        }

        // ReSharper disable once RedundantNameQualifier
        public PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                // Same guard as State: ErrorState notifies only when the value changes.
                if (value == _errorState)
                {
                    return;
                }

                _errorState = value;
                RaisePropertyChanged("ErrorState");
            }
        }

        /// <summary>
        /// Only MeanOfDifference and LinearityDeviation changes are passed on, re-raised as a
        /// LinTestResult change so bindings on the activity refresh; other property names are
        /// ignored.
        /// </summary>
        void _testResult_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MeanOfDifference":
                case "LinearityDeviation":
                    RaisePropertyChanged("LinTestResult");
                    break;
                default:
                    break;
            }
        }

        public override bool HasUnsavedData
        {
            get 
            {
                // Before settings are confirmed nothing counts as unsaved, even if the settings
                // were edited.
                if (this.State == LinearityTestState.AwaitingSettingsConfirmation)
                {
                    return false;
                }
                // Once confirmed, modified settings or unsaved measurements each make the data
                // count as unsaved.
                if (Testsettings.HasModifications) { return true; }
                if (LinTestResult.HasUnsavedMeasurements) { return true; }

                return false;
            }
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Starting the run counts as confirming the settings.
            State = LinearityTestState.SettingsConfirmed;

            // loop until state machine has reached the last state.
            // if the last step is an ASYNC_REQUEST, restart. This is
            // necessary especcially for the reset command.
            try
            {
                // Only Finished, Reset or Repeat ends the loop. Undo, TakeWeight, Finish and the
                // confirmations must be consumed by RunStateMachine itself. Cancelling the token
                // makes the delay throw OperationCanceledException into the catch below.
                while (State != LinearityTestState.Finished
                    && AsyncReq != AsyncRequest.Reset
                    && AsyncReq != AsyncRequest.Repeat)
                {
                    await RunStateMachine(cancellationToken);
                    
                    // Give some time to execute other tasks
                    await Task.Delay(200, cancellationToken);
                }

                // Checked before the requests, so Finished wins even if a Reset is pending; the
                // state stays Finished and is not returned to idle.
                if (State == LinearityTestState.Finished)
                {
                    RaiseCompleted();
                    // Don't restart test automatically
                    return;
                }
                else if (AsyncReq == AsyncRequest.Reset)
                {
                    // Reset clears the result, issues and error state and also restores the
                    // default settings.
                    ResetInternal();
                }
                else if (AsyncReq == AsyncRequest.Repeat)
                {
                    // Repeat first records the finished run, then clears the result but keeps the
                    // current settings for the next run.
                    await CreateRecord(cancellationToken);
                    this.Result = ExecutorResult.NotAvailable;
                    ErrorState = ErrorState.NoError;
                    PendingIssueProvider.ClearIssues();
                    LTestResult.Reset(Settings.MaxCapacity, Settings.TestWeight, Settings.Tolerance, Settings.MeasurementUnit);
                    // Don't restart test automatically
                }

                // After Reset or Repeat the settings must be confirmed again before a new run.
                State = LinearityTestState.AwaitingSettingsConfirmation;
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation, resets results and settings and returns
                // the test to the idle state.
                this.Result = ExecutorResult.Failed;
                ResetInternal();
                State = LinearityTestState.AwaitingSettingsConfirmation;

                // Cancellation is not reported as an instrument error; any other exception sets
                // InstrumentBusy. Both are rethrown with their original stack.
                if (!(ex is System.OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                
                throw;
            }
        }

        /// <summary>
        /// Overridable so a derived test can change where weight samples come from.
        /// </summary>
        protected virtual async Task<PRIRONOR.Lars3.Balance.Weighing.IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await this.WeightProvider.GetCurrentWeight(cancellationToken);
        }

        protected abstract Task RunStateMachine(CancellationToken cancellationToken);


        /// <summary>
        /// Appends start statuses, end statuses, then the formatted results. Any failure while
        /// building is logged and swallowed, and FinishRecord still runs, so a started record is
        /// closed either way.
        /// </summary>
        protected virtual async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                RecordService.StartRecord(this.GetType().FullName);
                RecordService.AddConversionDictionary(PRIRONOR.Lars3.Balance.Record.RecordHelper.ConversionDictionary);
                RecordService.AppendPart(_balanceStartStatus);
                RecordService.AppendPart(_adjustmentStartStatus);
                // End statuses are read from the balance now, so the record pairs the state
                // captured by InitializeRecord with the state at completion.
                RecordService.AppendPart(
                    await PRIRONOR.Lars3.Balance.Record.RecordHelper.GetBalanceStatusAtEndAsync(this.Balance, cancellationToken));
                RecordService.AppendPart(
                    await PRIRONOR.Lars3.Balance.Record.RecordHelper.GetAdjustmentStatusAtEndAsync(this.Balance, cancellationToken));

                var result = new FormattedResult();

                result.AppendTitle(new Title() { Key = "Balance:TestSettingsTitle" });
                result.AppendParameter(new Parameter() { Key = "Balance:TestWeightTitle", Value = FormatWeight(Settings.TestWeight) });
                result.AppendParameter(new Parameter() { Key = "Balance:Tolerance", Value = FormatWeight(Settings.Tolerance) });

                // Hook for derived settings, placed after the standard settings and before the
                // measurement results.
                AppendAdditionalSettings(result);

                result.AppendTitle(new Title() { Key = "Balance:MeasurementResults" });

                AppendMeasurementTable(result);

                result.AppendTitle(new Title() { Key = "Balance:OverallResultsTitle" });

                result.AppendParameter(new Parameter() { Key = "Balance:Meanofdifference", Value = FormatWeight(LinTestResult.MeanOfDifference) });

                result.AppendParameter(new Parameter() { Key = "Balance:Deviation", Value = FormatWeight(LinTestResult.LinearityDeviation) });

                result.AppendParameter(new Parameter() { Key = "Balance:Tolerance", Value = FormatWeight(LinTestResult.LinearityTolerance) });

                // If the executor ended with Timeout, the record shows Timeout instead of the
                // computed test result.
                result.AppendParameter(new TranslatableParameter() { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result == ExecutorResult.Timeout ? TestResult.Timeout : LinTestResult.TestResult) });

                RecordService.AppendPart(result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            RecordService.FinishRecord();
        }

        protected abstract void AppendMeasurementTable(FormattedResult result);

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        protected virtual void AppendAdditionalSettings(FormattedResult result)
        {
        }

        /// <summary>
        /// Captures the balance and adjustment status at the start, which CreateRecord later
        /// appends.
        /// </summary>
        protected async Task InitializeRecord(CancellationToken cancellationToken)
        {
            _balanceStartStatus = await PRIRONOR.Lars3.Balance.Record.RecordHelper.GetBalanceStatusAtStartAsync(this.Balance, cancellationToken);
            _adjustmentStartStatus = await PRIRONOR.Lars3.Balance.Record.RecordHelper.GetAdjustmentStatusAtStartAsync(this.Balance, cancellationToken);
        }

        /// <summary>
        /// Formats in the measurement unit from the current settings.
        /// </summary>
        protected string FormatWeight(Weight weight)
        {
            return PRIRONOR.Lars3.Balance.Record.RecordHelper.FormatWeight(weight, Settings.MeasurementUnit);
        }

        public void ResetSettingsToDefault()
        {
            Testsettings.ResetToDefaults();
        }

        /// <summary>
        /// The result is reset with the settings still in force, and only afterwards are the
        /// settings restored to defaults.
        /// </summary>
        protected virtual void ResetInternal()
        {
            this.Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
            PendingIssueProvider.ClearIssues();

            LTestResult.Reset(Settings.MaxCapacity, Settings.TestWeight, Settings.Tolerance, Settings.MeasurementUnit);
            Testsettings.ResetToDefaults();
        }

        /// <summary>
        /// True once at least one measurement has finished.
        /// </summary>
        public virtual bool CanUndo()
        {
            return LTestResult.CountMeasurementFinished() > 0;
        }

        /// <summary>
        /// No state check here; the request takes effect only when RunStateMachine handles it on a
        /// later pass.
        /// </summary>
        public void Undo()
        {
            AsyncReq = AsyncRequest.Undo;
        }

        public void ConfirmSettings()
        {
            AsyncReq = AsyncRequest.ConfirmSettings;
        }

        public void ConfirmPanEmpty()
        {
            AsyncReq = AsyncRequest.ConfirmPanEmpty;
        }

        public void ConfirmPreloadOnPan()
        {
            AsyncReq = AsyncRequest.ConfirmPreloadOnPan;
        }

        /// <summary>
        /// Taking a weight is allowed only in the three states that await a takeover; any other
        /// state throws.
        /// </summary>
        public virtual void TakeWeight()
        {
            if (State != LinearityTestState.AwaitingTestWeightTakeoverRequest
                && State != LinearityTestState.AwaitingEmptyTakeoverRequest
                && State != LinearityTestState.AwaitingPreloadWeightTakeoverRequest)
            {
                throw new InvalidOperationException();
            }

            AsyncReq = AsyncRequest.TakeWeight;
        }
        
        /// <summary>
        /// When idle, the reset happens at once. Otherwise the running subtask is cancelled and a
        /// Reset request is posted, so RunAsync leaves its loop and resets. Exceptions from Cancel
        /// are ignored, such as ObjectDisposedException from a disposed source.
        /// </summary>
        public void Reset()
        {
            if (this.State == LinearityTestState.AwaitingSettingsConfirmation)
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
                    // Ignore
                }

                AsyncReq = AsyncRequest.Reset;
            }
        }

        public virtual void Repeat()
        {
            // Repeat is valid only in ReadyToFinish.
            if (State != LinearityTestState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            AsyncReq = AsyncRequest.Repeat;
        }

        public virtual void Finish()
        {
            // Finish is valid only in ReadyToFinish.
            if (State != LinearityTestState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            AsyncReq = AsyncRequest.Finish;
        }

        /// <summary>
        /// Exposes the issue provider's read-only collection.
        /// </summary>
        public ReadOnlyObservableCollection<Issue> Issues
        {
            get { return PendingIssueProvider.Issues; }
        }

        public bool HasWarnings
        {
            get { return PendingIssueProvider.HasWarnings; }
        }

        public bool HasErrors
        {
            get { return PendingIssueProvider.HasErrors; }
        }
    }
}
