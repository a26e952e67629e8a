/*
 * Runs one standard sensitivity adjustment on a balance as a startable activity, with a public
 * State that callers drive step by step. Initialization loads the sensitivity specification into
 * the settings, which resets them to defaults. RunAsync then switches the balance to service mode,
 * captures start status, hands the conventional weight to the adjustment and executes it, while
 * each State change raised by the adjustment is mirrored into State and into StepLogs. After the
 * adjustment ends, RunAsync blocks on a semaphore until Finish, Reset or Repeat releases it, and
 * Finish or Repeat leads to a record with start, end and settings data.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Standard
{
    /// <summary>
    /// Subclasses can replace the settings object, specification loading, the mode switch, Reset
    /// and Repeat through the virtual and protected members.
    /// </summary>
    public class StandardAdjustmentBaseActivity : Lars3.Activity.StartableActivity
    {
        /// <summary>
        /// Backing field for StandardSettings; it stays null until first read, when a default
        /// settings object is created, so a subclass can assign its own settings before that.
        /// </summary>
        protected StandardAdjustmentBaseSettings ActivityAdjustmentSettings;


        /// <summary>
        /// Adjustment state for which UpdateStepLog last opened an entry; a repeated notification
        /// of the same state is ignored against it, and it is not updated for ReadyToFinish.
        /// </summary>
        private StandardAdjustmentState _lastState;

        private readonly IStandardAdjustmentBase _adjustment;
        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        protected readonly ITestSpecificationProvider _testSpecificationProvider;
        private readonly IRecordService _recordService;
        private readonly ICore _core;
        /// <summary>
        /// Written by Repeat and read by RunAsync after its semaphore wait, which may be on another
        /// thread, hence volatile; reset to None at the start of each run.
        /// </summary>
        private volatile AsyncRequest _asyncRequest;
        /// <summary>
        /// Per-run source, cancelled either through the run's token or by Reset, so the adjustment
        /// and the final wait can be stopped; null outside a run.
        /// </summary>
        private CancellationTokenSource _subTaskCancellationToken;
        /// <summary>
        /// Created with a count of zero for each run, so the run waits after the adjustment until
        /// Finish, Reset or Repeat releases it.
        /// </summary>
        private SemaphoreSlim _semaphore;
        /// <summary>
        /// Balance and adjustment status captured before the adjustment executes, held until
        /// CreateRecord writes them.
        /// </summary>
        private NamedRecordPart _startCondition;
        private NamedRecordPart _startAdjustmentCondition;
        private readonly IBuiltInWeights _builtInWeights;

        /// <summary>
        /// One entry per adjustment step seen during a run, cleared at the start of each run and
        /// filled by UpdateStepLog.
        /// </summary>
        public ObservableCollection<ServiceSensitivityMeasurement>
            StepLogs = new ObservableCollection<ServiceSensitivityMeasurement>();

        public StandardAdjustmentBaseActivity(IBalance balance,
            IBalanceModeManager balanceModeManager,
            IStandardAdjustmentBase adjustment,
            ITestSpecificationProvider testSpecificationProvider,
            IRecordService recordService,
            IBuiltInWeights builtInWeights,
            ICore core)
        {
            if (adjustment == null) throw new ArgumentNullException(nameof(adjustment));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (testSpecificationProvider == null) throw new ArgumentNullException(nameof(testSpecificationProvider));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (core == null) throw new ArgumentNullException(nameof(core));

            _recordService = recordService;
            _adjustment = adjustment;
            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _testSpecificationProvider = testSpecificationProvider;
            _builtInWeights = builtInWeights;
            _core = core;

            // Subscribing here means every State change of the adjustment reaches NewStateHandler,
            // including changes outside RunAsync.
            _adjustment.PropertyChanged += _adjustment_PropertyChanged;
        }

        public virtual StandardAdjustmentBaseSettings StandardSettings
        {
            get { return ActivityAdjustmentSettings ?? (ActivityAdjustmentSettings = new StandardAdjustmentBaseSettings()); }
        }

        public override string Name => Lars3.Balance.Properties.Text.StandardAdjustmentTitle;

        protected IStandardAdjustmentBase Adjustment => _adjustment;
        protected IBalance Balance => _balance;
        protected IBalanceModeManager BalanceModeManager => _balanceModeManager;
        protected ICore Core => _core;

        public IStandardAdjustmentBaseSettings Settings => StandardSettings;

        /// <summary>
        /// ConventionalWeight and DisplayReady read through to the settings;
        /// _settings_PropertyChanged re-raises their change notifications under the same names so
        /// listeners of this activity see them.
        /// </summary>
        public Weight ConventionalWeight => Settings.ConventionalWeight;

        public bool DisplayReady => Settings.DisplayReady;

        private StandardAdjustmentState _state;

        public StandardAdjustmentState State
        {
            get { return _state; }
            protected set
            {
                // PropertyChanged is raised only on a real change, so setting the same state twice
                // is silent.
                if (value == _state)
                    return;
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        private ErrorState _errorState;

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                if (value == _errorState)
                    return;
                _errorState = value;
                RaisePropertyChanged("ErrorState");
            }
        }

        public override bool HasUnsavedData
        {
            get
            {
                // True when the settings differ from the specification defaults or when a run sits
                // anywhere between confirmation and finish; for example, ReadyToFinish with
                // unmodified settings still reports unsaved data.
                return Settings.HasModifications
                    || !(State == StandardAdjustmentState.AwaitingSettingsConfirmation || State == StandardAdjustmentState.Finished);
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Fails before any subscription or settings change when the core is not connected.
            if (_core.CoreState != CoreState.Connected) throw new ConnectionRequiredException();
            // Subscribed before the specification is loaded, so the notifications raised by the
            // reset it triggers are already forwarded.
            StandardSettings.PropertyChanged += _settings_PropertyChanged;
            StandardSettings.DisplayReady = false;

            try
            {
                // Assigning the specification resets all settings to its defaults; an unsupported
                // unit there is rethrown with a localized message.
                await OnInitializeSpecificationAsync(cancellationToken);
            }
            catch (UnsupportedUnitException ex)
            {
                throw new InvalidOperationException(Lars3.Balance.Properties.Text.UnitDefinedInDsmNotSupported, ex);
            }


            // Only after the specification has loaded does the activity wait for settings
            // confirmation.
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;

            await base.OnInitializeAsync(cancellationToken);
        }

        protected virtual async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            var settings = StandardSettings;
            settings.Specification = await _testSpecificationProvider.GetSensitivitySpecification(cancellationToken);
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Marks settings as confirmed and prepares per-run state: a zero-count semaphore, no
            // pending repeat, a passed result and no error until something sets otherwise.
            State = StandardAdjustmentState.SettingsConfirmed;

            _semaphore = new SemaphoreSlim(0);
            _asyncRequest = AsyncRequest.None;

            Result = ExecutorResult.Passed;
            ErrorState = ErrorState.NoError;

            // Log entries of a previous run are discarded before the mode switch; a failed switch
            // leaves State at Activated and ends the run here.
            StepLogs.Clear();
            await SwitchBalanceMode(cancellationToken);

            // The registration cancels the per-run source when the run's token is cancelled, so
            // both an outer cancel and Reset stop the adjustment and the final wait; both are
            // disposed when the block exits.
            using (_subTaskCancellationToken = new CancellationTokenSource())
            using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
            {
                try
                {
                    var settings = StandardSettings;
                    settings.NumberOfInternalWeights = await _builtInWeights.GetNumberOfWeights(_subTaskCancellationToken.Token);

                    await StatusStartRecord(cancellationToken);

                    // The adjustment receives the conventional weight from the settings, not the
                    // settings' reference weight.
                    _adjustment.ReferenceWeight = Settings.ConventionalWeight; //input parameter to Adjustments

                    await _adjustment.Execute(_subTaskCancellationToken.Token);

                    // Failed and canceled results go through NewStateHandler so the last log entry
                    // is closed with the adjustment's error type; a passed result sets State
                    // directly without touching the log.
                    Result = _adjustment.Result;

                    switch (Result)
                    {
                        case ExecutorResult.Failed:
                        case ExecutorResult.Canceled:
                            NewStateHandler(StandardAdjustmentState.ReadyToFinish);
                            break;
                        case ExecutorResult.Passed:
                            State = StandardAdjustmentState.ReadyToFinish;
                            break;
                    }

                    // Blocks until Finish, Reset or Repeat releases the semaphore, or until the
                    // per-run source is cancelled, which throws OperationCanceledException.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
                catch (TimeoutException)
                {
                    // A timeout fails and finishes the run, so a record is written and Completed
                    // is raised below.
                    Result = ExecutorResult.Failed;
                    State = StandardAdjustmentState.Finished;
                }
                catch (OperationCanceledException)
                {
                    // Only cancellation of the run's own token counts as Canceled; a cancel coming
                    // from Reset leaves Result Failed and State as Reset sets it.
                    Result = cancellationToken.IsCancellationRequested ? ExecutorResult.Canceled : ExecutorResult.Failed;
                    if (Result == ExecutorResult.Canceled)
                    {
                        // Finish adjustment if aborted by user
                        State = StandardAdjustmentState.Finished;
                    }
                }
                catch (Exception)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Result = ExecutorResult.Canceled;
                        State = StandardAdjustmentState.Finished;
                    }
                    else
                    {
                        // Any other failure not caused by cancellation returns the activity to
                        // awaiting settings with an InstrumentBusy error and rethrows, so the
                        // record steps below are not reached.
                        Result = ExecutorResult.Passed;
                        State = StandardAdjustmentState.AwaitingSettingsConfirmation;
                        ErrorState = ErrorState.InstrumentBusy;

                        throw;
                    }
                }
            }
            // Cleared after the using block disposed it, so a later Reset finds null and skips the
            // cancel.
            _subTaskCancellationToken = null;

            _semaphore?.Dispose();
            _semaphore = null;

            // Finished comes from Finish, a timeout or a user cancel and yields a record plus
            // Completed; a Repeat request yields the record only and leaves State at
            // AwaitingSettingsConfirmation, and a Reset yields neither.
            if (State == StandardAdjustmentState.Finished)
            {
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
            else if (_asyncRequest == AsyncRequest.Repeat)
                await CreateRecord(cancellationToken);
        }

        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            try
            {
                await _balanceModeManager.EnsureModeAsync(
                    BalanceMode.Service,
                    delegate (BalanceModeManagerState state)
                    {
                        // Maps the mode manager's progress into State: Idle becomes SwitchingMode
                        // and any other manager state becomes Idle.
                        State = state == BalanceModeManagerState.Idle ? StandardAdjustmentState.SwitchingMode : StandardAdjustmentState.Idle;
                    },
                    cancellationToken);
            }
            catch (Exception ex)
            {
                // A failed or cancelled switch returns State to Activated, only non-cancellation
                // failures set InstrumentBusy, and the exception leaves RunAsync before the
                // per-run source exists.
                State = StandardAdjustmentState.Activated;
                if (!(ex is OperationCanceledException))
                    ErrorState = ErrorState.InstrumentBusy;

                throw;
            }
        }

        private void NewStateHandler(StandardAdjustmentState adjustmentState)
        {
            // The log is updated before State, so StepLogs already holds the new step when
            // listeners of the State change run.
            UpdateStepLog(adjustmentState);
            State = adjustmentState;
        }

        private void _adjustment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the adjustment's State changes are forwarded; other property changes are
            // ignored.
            if (e.PropertyName == "State")
            {
                NewStateHandler(_adjustment.State);
            }
        }

        private void _settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ConventionalWeight")
            {
                RaisePropertyChanged("ConventionalWeight");
            }
            if (e.PropertyName == "DisplayReady")
            {
                RaisePropertyChanged("DisplayReady");
            }
        }

        private void UpdateStepLog(StandardAdjustmentState standardAdjustmentState)
        {
            //got here by raising propertyChanged event
            if (_lastState == standardAdjustmentState) return;

            // The previous entry is closed unless it already holds a Timeout, Canceled or Aborted
            // outcome; an entry closed that way keeps its outcome.
            if (StepLogs.Count > 0)
            {
                var lastEntry = StepLogs.Last();
                if (lastEntry.StepState != ServiceSensitivityMeasurement.EnumStepState.Timeout &&
                    lastEntry.StepState != ServiceSensitivityMeasurement.EnumStepState.Canceled &&
                    lastEntry.StepState != ServiceSensitivityMeasurement.EnumStepState.Aborted)
                {
                    // Removing and re-adding the entry makes the ObservableCollection raise change
                    // notifications for its new state and timestamp; being the last item, it keeps
                    // its position.
                    StepLogs.RemoveAt(StepLogs.Count - 1);

                    // The outcome comes from the adjustment's current error type: time-out, cancel
                    // and abort keep their own states, the listed failure types become Failed, and
                    // None or any other type counts as Done; moving from one step to the next with
                    // no error marks the earlier step Done.
                    switch (_adjustment.ErrorType())
                    {
                        case EErrorType.TimeOut:
                            lastEntry.StepState = ServiceSensitivityMeasurement.EnumStepState.Timeout;
                            break;
                        case EErrorType.Cancel:
                            lastEntry.StepState = ServiceSensitivityMeasurement.EnumStepState.Canceled;
                            break;
                        case EErrorType.Aborted:
                            lastEntry.StepState = ServiceSensitivityMeasurement.EnumStepState.Aborted;
                            break;
                        case EErrorType.AdjustmentNotAvailable:
                        case EErrorType.Busy:
                        case EErrorType.CalibrationAdjustmentLoadError:
                        case EErrorType.Failed:
                        case EErrorType.BuiltinWeightNotSupported:
                            lastEntry.StepState = ServiceSensitivityMeasurement.EnumStepState.Failed;
                            break;
                        case EErrorType.None:
                            lastEntry.StepState = ServiceSensitivityMeasurement.EnumStepState.Done;
                            break;
                        default:
                            lastEntry.StepState = ServiceSensitivityMeasurement.EnumStepState.Done;
                            break;
                    }

                    lastEntry.Timestamp = DateTime.Now;

                    StepLogs.Add(lastEntry);
                }
            }

            // ReadyToFinish only closes the last step and opens no entry, and _lastState keeps the
            // previous step.
            if (standardAdjustmentState == StandardAdjustmentState.ReadyToFinish)
                return;

            // A new step starts InProgress and is closed by the next state change.
            var newLogEntry = new ServiceSensitivityMeasurement(standardAdjustmentState, ServiceSensitivityMeasurement.EnumStepState.InProgress, DateTime.Now);
            StepLogs.Add(newLogEntry);
            _lastState = standardAdjustmentState;
        }

        public void ResetSettingsToDefault()
        {
            StandardSettings.ResetToDefaults();
        }

        public void Start()
        {
            // Valid only from Activated; any other state throws.
            if (State != StandardAdjustmentState.Activated)
                throw new InvalidOperationException();

            State = StandardAdjustmentState.AwaitingSettingsConfirmation;
        }

        public void Finish()
        {
            // Valid only in ReadyToFinish; releasing the semaphore lets RunAsync write the record
            // and raise Completed.
            if (State != StandardAdjustmentState.ReadyToFinish)
                throw new InvalidOperationException();

            State = StandardAdjustmentState.Finished;
            _semaphore?.Release();
        }

        public virtual void Reset()
        {
            // Before a run is confirmed there is nothing to cancel, so only the settings are
            // reset.
            if (State == StandardAdjustmentState.AwaitingSettingsConfirmation)
            {
                StandardSettings.ResetToDefaults();
                return;
            }

            // might be null, if this is called from UI thread right after the run thread
            // has completed the transition to awaiting settings
            if (State != StandardAdjustmentState.ReadyToFinish)
                _subTaskCancellationToken?.Cancel();
            // A running adjustment is cancelled above and surfaces in RunAsync as
            // OperationCanceledException with a Failed result; in ReadyToFinish RunAsync is
            // already waiting, so only the release below is needed.
            StandardSettings.ResetToDefaults();
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;
            // Releasing ends the run's wait; with State no longer Finished and no repeat
            // requested, no record is written.
            _semaphore?.Release();
        }

        public virtual void Repeat()
        {
            // Ignored outside ReadyToFinish instead of throwing, unlike Finish.
            if (State != StandardAdjustmentState.ReadyToFinish)
                return;

            // The request is set before the release so RunAsync sees it after its wait and writes
            // the record.
            _asyncRequest = AsyncRequest.Repeat;
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;
            _semaphore?.Release();
        }

        private async Task StatusStartRecord(CancellationToken cancellationToken)
        {
            // Called after the mode switch and before Execute, so the captured status is the one
            // at the start of the adjustment.
            _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
            _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);
        }

        private async Task CreateRecord(CancellationToken cancellationToken)
        {
            // The record is tagged with the runtime type's full name, so a subclass records under
            // its own name; parts follow a fixed order of start statuses, end statuses read now,
            // then the settings part.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(_startCondition);
            _recordService.AppendPart(_startAdjustmentCondition);
            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, cancellationToken));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, cancellationToken));

            // Settings
            var settings = new FormattedResult();
            settings.AppendTitle(new Title { Key = "Balance:Settings" });
            settings.AppendParameter(
                new Parameter { Key = "Balance:Referenceweight", Value = FormatWeight(StandardSettings.ReferenceWeight) });
            settings.AppendParameter(new TranslatableParameter
                { Key = "Balance:WeightClass", Value = StandardSettings.WeightClassString });
            settings.AppendParameter(new TranslatableParameter
                { Key = "Balance:ConventionalWeight", Value = FormatWeight(StandardSettings.ConventionalWeight) });
            settings.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            // The result is stored as a translatable key; for a Repeat it is the result of the
            // adjustment just run.
            settings.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result) });

            _recordService.AppendPart(settings);

            _recordService.FinishRecord(null);
        }

        /// <summary>
        /// Weights are formatted in the unit currently chosen in the settings, which may differ
        /// from the specification's unit.
        /// </summary>
        private string FormatWeight(Weight weight) => RecordHelper.FormatWeight(weight, StandardSettings.MeasurementUnit);
    }
}
