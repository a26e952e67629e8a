/*
 * Drives a standard balance adjustment from settings confirmation through execution to a written
 * record. After initialization has loaded the sensitivity specification, RunAsync switches the
 * balance to service mode, counts the built-in weights and captures the start status. It then
 * executes the IStandardAdjustment with the conventional weight as reference and waits on a
 * semaphore until Finish, Reset or Repeat releases it. State changes of the adjustment flow
 * through NewStateHandler into State and into StepLogs, where each finished step is marked with a
 * status taken from the adjustment's error type. A run writes a record when it ends Finished or
 * when Repeat was requested, and raises Completed only in the Finished case.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using Timer = System.Timers.Timer;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment
{
    public class StandardAdjustmentActivity : StartableActivity
    {
        /// <summary>
        /// Holds the state of the newest InProgress entry in StepLogs, which UpdateStepLog uses to
        /// ignore repeated notifications for the same step. UpdateStepLog never stores
        /// ReadyToFinish here.
        /// </summary>
        private StandardAdjustmentState _lastState;

        public override string Name
        {
            get { return Properties.Text.StandardAdjustmentTitle; }
        }

        /// <summary>
        /// The constructor subscribes to this adjustment's PropertyChanged, so its State changes
        /// drive the activity's State and the step log.
        /// </summary>
        protected readonly IStandardAdjustment _adjustment;
        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly ITestSpecificationProvider _testSpecificationProvider;
        private readonly IRecordService _recordService;
        private readonly ICore _core;
        /// <summary>
        /// Reset to None at the start of each run. Repeat sets it after the run has reached its
        /// semaphore wait, and RunAsync reads it once the wait ends to decide whether to write a
        /// record.
        /// </summary>
        protected volatile AsyncRequest _asyncRequest;
        /// <summary>
        /// A per-run source that the run's own token cancels through a registration, and that Reset
        /// can also cancel on its own. This lets a reset stop the adjustment without cancelling the
        /// run's token. It is null outside the run's using block.
        /// </summary>
        protected CancellationTokenSource _subTaskCancellationToken;
        /// <summary>
        /// Created with zero permits at each run start so that RunAsync blocks after the
        /// adjustment. It is null before the first run and after each run disposes it, which is why
        /// every release uses the null-conditional operator.
        /// </summary>
        protected SemaphoreSlim _semaphore;
        /// <summary>
        /// Snapshots taken by StatusStartRecord that CreateRecord writes as the record's first two
        /// parts.
        /// </summary>
        private NamedRecordPart _startCondition;
        private NamedRecordPart _startAdjustmentCondition;
        /// <summary>
        /// Queried at run start for the number of internal weights, which is stored in Settings.
        /// </summary>
        protected readonly IBuiltInWeights _builtInWeights;
        protected IBalanceModeManager BalanceModeManager
        {
            get { return _balanceModeManager; }
        }
        protected ICore Core
        {
            get { return _core; }
        }        
        
        public IStandardAdjustmentSettings Settings
        {
            get { return _settings;}
        }
        public Weight ConventionalWeight
        {
            get { return Settings.ConventionalWeight; }
        }
        public bool DisplayReady { get { return Settings.DisplayReady; } }

        private StandardAdjustmentState _state;
        /// <summary>
        /// The setter ignores unchanged values, so PropertyChanged for State fires only on a real
        /// transition.
        /// </summary>
        public StandardAdjustmentState State
        {
            get { return _state; }
            protected set
            {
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
            // Publicly settable; like State, it raises PropertyChanged only when the value
            // actually changes.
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
                // True when the settings were edited, or when State is anything other than
                // AwaitingSettingsConfirmation or Finished. Activated and ReadyToFinish therefore
                // also count as having unsaved data.
                return Settings.HasModifications ||
                       ((State != StandardAdjustmentState.AwaitingSettingsConfirmation) && (State != StandardAdjustmentState.Finished));
            }
        }

        /// <summary>
        /// Lets derived classes overwrite the value UpdateStepLog uses to skip duplicate steps.
        /// </summary>
        protected StandardAdjustmentState LastState
        {
            set { _lastState = value; }
        }

        /// <summary>
        /// Owned by the activity. Its ConventionalWeight and DisplayReady changes are re-raised as
        /// this activity's own property changes.
        /// </summary>
        protected readonly StandardAdjustmentSettings _settings = new StandardAdjustmentSettings();
        /// <summary>
        /// Cleared at each run start and maintained only through UpdateStepLog, which appends at
        /// the end and re-adds the entry it updates.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServiceSensitivityMeasurement> StepLogs =
            new System.Collections.ObjectModel.ObservableCollection<ServiceSensitivityMeasurement>();

        /// <summary>
        /// Every dependency except builtInWeights must be non-null, or an ArgumentNullException
        /// names the missing one.
        /// </summary>
        public StandardAdjustmentActivity(
            IBalance balance,
            IBalanceModeManager balanceModeManager,
            IStandardAdjustment adjustment,
            ITestSpecificationProvider testSpecificationProvider,
            IRecordService recordService,
            IBuiltInWeights builtInWeights,
            ICore core)
        {
            if (adjustment == null)
                throw new ArgumentNullException("adjustment");
            if (balance == null)
                throw new ArgumentNullException("balance");
            if (balanceModeManager == null)
                throw new ArgumentNullException("balanceModeManager");
            if (testSpecificationProvider == null)
                throw new ArgumentNullException("testSpecificationProvider");
            if (recordService == null)
                throw new ArgumentNullException("recordService");
            if (core == null)
                throw new ArgumentNullException("core");

            _recordService = recordService;
            _adjustment = adjustment;
            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _testSpecificationProvider = testSpecificationProvider;
            _builtInWeights = builtInWeights;
            _core = core;
            // Subscribed here rather than per run, so state changes raised during Execute reach
            // NewStateHandler.
            _adjustment.PropertyChanged += _adjustment_PropertyChanged;

            _settings.PropertyChanged += _settings_PropertyChanged;
            // Assigned after the settings subscription, so any change notification caused by this
            // assignment is forwarded as DisplayReady.
            _settings.DisplayReady = false;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Initialization stops with ConnectionRequiredException unless the core reports
            // Connected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            try
            {
                _settings.Specification = await _testSpecificationProvider.GetSensitivitySpecification(cancellationToken);
            }
            catch (UnsupportedUnitException ex)
            {
                // This isn't very nice, but since the message displayed upon starting the test is generic, and the exception message is
                // specific about the unsupported unit, it is required to pass on the message to the person handling the exception.

                throw new InvalidOperationException(Properties.Text.UnitDefinedInDsmNotSupported, ex);
            }

            // State moves to AwaitingSettingsConfirmation only after the specification has loaded,
            // and before base initialization runs.
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Each run starts from a fresh semaphore with no permits, no pending request, a
            // NotAvailable result, no error and an empty step log.
            State = StandardAdjustmentState.SettingsConfirmed;
            _semaphore = new SemaphoreSlim(0);
            _asyncRequest = AsyncRequest.None;
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
            StepLogs.Clear();

            // A failed mode switch throws before any adjustment work, leaving State at Activated
            // as set by SwitchBalanceMode.
            await SwitchBalanceMode(cancellationToken);

            // The registration makes a cancel of the outer token also cancel the sub-source, while
            // Reset cancels only the sub-source. The catch blocks tell the two apart through
            // cancellationToken.IsCancellationRequested.
            using (_subTaskCancellationToken = new CancellationTokenSource())
            using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
            {
                try
                {
                    _settings.NumberOfInternalWeights = await _builtInWeights.GetNumberOfWeights(_subTaskCancellationToken.Token);
                    // Start status is captured with the outer token, so a Reset that cancels only
                    // the sub-source does not interrupt it.
                    await StatusStartRecord(cancellationToken);
                    _adjustment.ReferenceWeight = Settings.ConventionalWeight;
                    await _adjustment.Execute(_subTaskCancellationToken.Token);
                    Result = _adjustment.Result;

                    // Passed, Failed and Canceled go through NewStateHandler, which closes the
                    // last step entry before State changes. NotAvailable sets State directly and
                    // leaves StepLogs untouched.
                    switch (Result)
                    {
                        case ExecutorResult.Passed:
                        case ExecutorResult.Failed:
                        case ExecutorResult.Canceled:
                            NewStateHandler(StandardAdjustmentState.ReadyToFinish);
                            break;
                        case ExecutorResult.NotAvailable:
                            State = StandardAdjustmentState.ReadyToFinish;
                            break;
                    }

                    // The run waits in ReadyToFinish until Finish, Reset or Repeat releases the
                    // semaphore; a cancel of the outer token also ends the wait through the sub
                    // token.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
                catch (TimeoutException)
                {
                    // A timeout ends the run as Failed and Finished, so the record is still
                    // written and Completed is raised.
                    Result = ExecutorResult.Failed;
                    State = StandardAdjustmentState.Finished;
                }
                catch (OperationCanceledException)
                {
                    // For example, cancelling the outer token gives Canceled and Finished, so a
                    // record is written. A Reset during Execute cancels only the sub-source, which
                    // gives Failed without changing State here, so no record is written.
                    Result = cancellationToken.IsCancellationRequested ? ExecutorResult.Canceled : ExecutorResult.Failed;
                    if (Result == ExecutorResult.Canceled)
                        State = StandardAdjustmentState.Finished;
                }
                catch (Exception)
                {
                    // A failure while the outer token is cancelled counts as a cancel. Any other
                    // failure returns to AwaitingSettingsConfirmation with InstrumentBusy and is
                    // rethrown, which skips the record step below.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Result = ExecutorResult.Canceled;
                        State = StandardAdjustmentState.Finished;   
                    }
                    else
                    {
                        Result = ExecutorResult.NotAvailable;
                        State = StandardAdjustmentState.AwaitingSettingsConfirmation;
                        ErrorState = ErrorState.InstrumentBusy;
                        throw;
                    }
                }
                finally
                {
                    // Cleared so that Reset called after the run does not cancel a disposed source.
                    _subTaskCancellationToken = null;
                }
            }

            // Disposing and nulling the semaphore turns later releases from Finish, Reset or
            // Repeat into no-ops.
            _semaphore?.Dispose();
            _semaphore = null;   
  
            // Finished produces a record and Completed. A Repeat request produces a record only
            // and leaves the activity in AwaitingSettingsConfirmation for another run. A plain
            // Reset writes nothing.
            if (State == StandardAdjustmentState.Finished)
            {
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
            else if (_asyncRequest == AsyncRequest.Repeat)
            {
                await CreateRecord(cancellationToken);
            }
        }

        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            try
            {
                // The mode manager's progress is mirrored into State: SwitchingToServiceMode shows
                // as SwitchingModes, and any other reported state shows as ReturningToOldMode.
                await _balanceModeManager.EnsureModeAsync(
                    BalanceMode.Service,
                    (state) => State = (state == BalanceModeManagerState.SwitchingToServiceMode)
                    ? StandardAdjustmentState.SwitchingModes
                    : StandardAdjustmentState.ReturningToOldMode,
                    cancellationToken  );
            }
            catch (Exception e)
            {
                // After a failed switch, State goes back to Activated and InstrumentBusy is set
                // unless the failure was a cancellation. The exception is rethrown in both cases.
                State = StandardAdjustmentState.Activated;
                if (!(e is OperationCanceledException))
                    ErrorState = ErrorState.InstrumentBusy;
                throw;
            }
        }

        protected void NewStateHandler(StandardAdjustmentState adjustmentState)
        {
            // The step log is updated before State, so it already reflects the transition when
            // PropertyChanged for State is raised.
            UpdateStepLog(adjustmentState);
            State = adjustmentState;
        }

        private void _adjustment_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only State changes of the adjustment are mirrored; its other property changes are
            // ignored.
            if (e.PropertyName == "State")
            {
                NewStateHandler(_adjustment.State);
            }
        }

        private void _settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ConventionalWeight")
                RaisePropertyChanged("ConventionalWeight");
            if (e.PropertyName == "DisplayReady")
                RaisePropertyChanged("DisplayReady");
        }

        private void UpdateStepLog(StandardAdjustmentState standardAdjustmentState)
        {
           // Repeated notifications for the step already in progress add no entry and close
           // nothing.
           if (_lastState == standardAdjustmentState)
               return;

            if (StepLogs.Count > 0)
            {
                var lastLog = StepLogs.Last();
                // Entries already marked Timeout, Canceled or Aborted keep that status. Any other
                // last entry, including one already marked Done or Failed, is re-marked from the
                // adjustment's current error type.
                if (lastLog.StepState != ServiceSensitivityMeasurement.EnumStepState.Timeout
                    && lastLog.StepState != ServiceSensitivityMeasurement.EnumStepState.Canceled
                    && lastLog.StepState != ServiceSensitivityMeasurement.EnumStepState.Aborted)
                {
                    // Removing the entry and adding it back makes the ObservableCollection raise
                    // change notifications for the updated status and timestamp.
                    StepLogs.RemoveAt(StepLogs.Count - 1);
                    // TimeOut, Cancel and Aborted map to their own statuses, the five failure
                    // kinds map to Failed, and None or any other value maps to Done.
                    switch (_adjustment.ErrorType())
                    {
                        case EErrorType.TimeOut:
                            lastLog.StepState = ServiceSensitivityMeasurement.EnumStepState.Timeout;
                            break;
                        case EErrorType.Cancel:
                            lastLog.StepState = ServiceSensitivityMeasurement.EnumStepState.Canceled;
                            break;
                        case EErrorType.Aborted:
                            lastLog.StepState = ServiceSensitivityMeasurement.EnumStepState.Aborted;
                            break;
                        case EErrorType.BuiltinWeightNotSupported:
                        case EErrorType.AdjustmentNotAvailable:
                        case EErrorType.CalibrationAdjustmentLoadError:
                        case EErrorType.Busy:
                        case EErrorType.Failed:
                            lastLog.StepState = ServiceSensitivityMeasurement.EnumStepState.Failed;
                            break;
                        case EErrorType.None:
                            lastLog.StepState = ServiceSensitivityMeasurement.EnumStepState.Done;
                            break;
                        default:
                            lastLog.StepState = ServiceSensitivityMeasurement.EnumStepState.Done;
                            break;
                    }
                    lastLog.Timestamp = DateTime.Now;
                    StepLogs.Add(lastLog);
                }
            }

           // ReadyToFinish only closes the previous step; it gets no entry of its own and does not
           // become _lastState.
           if (standardAdjustmentState == StandardAdjustmentState.ReadyToFinish )
             return;

            // For example, with no errors, states A then B then ReadyToFinish work like this: A
            // adds an InProgress entry; B marks A Done with a new timestamp and adds B as
            // InProgress; ReadyToFinish then marks B Done.
            var newStepLog = new ServiceSensitivityMeasurement(standardAdjustmentState, ServiceSensitivityMeasurement.EnumStepState.InProgress, DateTime.Now);
            StepLogs.Add(newStepLog);
            _lastState = standardAdjustmentState;
        }

        public void ResetSettingsToDefault()
        {
            _settings.ResetToDefaults();
        }

        public void Start()
        {
            // Start is valid only from Activated, and it only moves State to
            // AwaitingSettingsConfirmation without starting a run.
            if (State != StandardAdjustmentState.Activated)
                throw new InvalidOperationException();
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;
        }

        public void Finish()
        {
            // Finish is valid only in ReadyToFinish. Setting Finished and then releasing the
            // semaphore lets the waiting run write the record and raise Completed.
            if (State != StandardAdjustmentState.ReadyToFinish)
                throw new InvalidOperationException();
            State = StandardAdjustmentState.Finished;

            _semaphore?.Release();
        }

        public virtual void Reset()
        {
            // Before any run has been confirmed, a reset only restores the default settings.
            if (State == StandardAdjustmentState.AwaitingSettingsConfirmation)
            {
                _settings.ResetToDefaults();
                return;
            }

            // While the run already waits in ReadyToFinish there is nothing to cancel; otherwise
            // the adjustment is stopped through the sub-source, giving a Failed result rather than
            // Canceled.
            if (State != StandardAdjustmentState.ReadyToFinish)
                _subTaskCancellationToken?.Cancel();

            _settings.ResetToDefaults();
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;

            // The release lets a waiting run leave its wait in AwaitingSettingsConfirmation, so it
            // ends without a record.
            _semaphore?.Release();
        }

        public virtual void Repeat()
        {
            // Repeat is silently ignored outside ReadyToFinish.
            if (State != StandardAdjustmentState.ReadyToFinish)
                return;
            // The request is set before the release, so RunAsync sees it after the wait, writes a
            // record and does not raise Completed.
            _asyncRequest = AsyncRequest.Repeat;
            State = StandardAdjustmentState.AwaitingSettingsConfirmation;

            _semaphore?.Release();
        }

        protected async Task StatusStartRecord(CancellationToken cancellationToken)
        {
            // These snapshots must be taken before CreateRecord runs, which appends them as the
            // first parts of the record.
            _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
            _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);
        }

        protected async Task CreateRecord(CancellationToken cancellationToken)
        {
            // The record is named after the runtime type, so derived activities get records under
            // their own type name.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(_startCondition);
            _recordService.AppendPart(_startAdjustmentCondition);
            // End status is read from the balance at record time, not captured earlier like the
            // start status.
            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, cancellationToken));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, cancellationToken));

            var result = new FormattedResult();
            result.AppendTitle(new Title { Key = "Balance:Settings"});
            result.AppendParameter(new Parameter{ Key = "Balance:Referenceweight", Value = FormatWeight(_settings.ReferenceWeight) });
            result.AppendParameter(new TranslatableParameter {Key = "Balance:WeightClass", Value = _settings.WeightClassString });
            result.AppendParameter(new TranslatableParameter{ Key = "Balance:ConventionalWeight", Value = FormatWeight(_settings.ConventionalWeight) });
            
            result.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
            // The overall result is written as the key of the run's final Result.
            result.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = Result.GetKey() });

            _recordService.AppendPart(result);

            _recordService.FinishRecord(null);
        }

        private string FormatWeight(Weight weight)
        {
            // Weights are formatted in the measurement unit from the settings.
            return RecordHelper.FormatWeight(weight, _settings.MeasurementUnit);
        }        
    }
}
