/*
 * Drives one sensitivity adjustment run as a startable activity and keeps a step log and a result
 * for display and for the stored record. RunAsync captures the balance and adjustment status and
 * awaits the adjustment's Execute. It then waits on a semaphore until a caller chooses Finish,
 * Reset or Repeat, each of which sets State and releases the wait. While the run is active, state
 * changes raised by the adjustment pass through NewStateHandler into State and, via UpdateStepLog,
 * into StepLogs. After the wait, a Finished run writes a record and raises completion, a Repeat
 * writes a record only, and any other outcome writes none.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.Record;
using static PRIRONOR.Lars3.Balance.Record.RecordHelper;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    public abstract class SensitivityAdjustmentActivityBase : StartableActivity
    {
        private readonly ISensitivityAdjustmentBase _adjustment;
        private readonly IRecordService _recordService;
        protected readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;

        /// <summary>
        /// Set to Repeat only by Repeat and read by RunAsync after the semaphore wait to decide
        /// whether to write a record; each run clears it to None at the start.
        /// </summary>
        protected volatile AsyncRequest _asyncRequest;
        /// <summary>
        /// Adjustment state of the newest open step log entry; UpdateStepLog ignores a state equal
        /// to it, so repeated notifications of one state add no second entry.
        /// </summary>
        private SensitivityAdjustmentState _lastState;
        /// <summary>
        /// Token source handed to the adjustment. The activity's token cancels it, and Reset can
        /// also cancel it on its own; RunAsync's using block disposes it, but the field keeps the
        /// reference.
        /// </summary>
        protected CancellationTokenSource _subTaskCancellationToken;

        /// <summary>
        /// Balance and adjustment status captured at the start of RunAsync; CreateRecord writes
        /// them first into the record.
        /// </summary>
        protected NamedRecordPart _startCondition;
        protected NamedRecordPart _startAdjustmentCondition;

        /// <summary>
        /// Created with a count of zero for each run, so the wait in RunAsync blocks until Finish,
        /// Reset or Repeat releases it. The run disposes it and sets it to null at the end, after
        /// which their null-conditional Release does nothing.
        /// </summary>
        protected SemaphoreSlim _semaphore;

        public ObservableCollection<SensitivityMeasurement> StepLogs;

        public NamedRecordPart StartCondition => _startCondition;
        public NamedRecordPart StartAdjustmentCondition => _startAdjustmentCondition;

        private SensitivityAdjustmentState _state;

        public SensitivityAdjustmentState State
        {
            get { return _state; }
            protected set
            {
                // Equal values return early, so an unchanged state raises no change notification.
                if (value == _state)
                {
                    return;
                }
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public string ResultString { get; protected set; } = string.Empty;

        private ErrorState _errorState;

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged(nameof(ErrorState));
                }
            }
        }

        protected ISensitivityAdjustmentBase Adjustment
        {
            get { return _adjustment; }
        }

        protected IBalance Balance
        {
            get { return _balance; }
        }

        protected IRecordService RecordService
        {
            get { return _recordService; }
        }

        protected IBalanceModeManager BalanceModeManager
        {
            get
            {
                return _balanceModeManager;
            }
        }

        /// <summary>
        /// True in every state except Finished, AwaitingApprovedModeSwitch and Activated, so a run
        /// that is still measuring or waiting at ReadyToFinish counts as unsaved.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                return State != SensitivityAdjustmentState.Finished
                    && State != SensitivityAdjustmentState.AwaitingApprovedModeSwitch
                    && State != SensitivityAdjustmentState.Activated;
            }
        }

        public bool ShowMeasurements => _adjustment.ShowMeasurements;

        /// <summary>
        /// Write-only access that lets subclasses set the value UpdateStepLog uses to skip repeated
        /// states.
        /// </summary>
        protected SensitivityAdjustmentState LastState { set => _lastState = value; }

        /// <summary>
        /// All four dependencies are required and checked for null before any field is set. The
        /// subscription to the adjustment's PropertyChanged made here is removed in this class only
        /// by Finish.
        /// </summary>
        protected SensitivityAdjustmentActivityBase(IBalance balance, ISensitivityAdjustmentBase sensitivityAdjustmentBase,IBalanceModeManager balanceModeManager, IRecordService recordService)
        {
            if (sensitivityAdjustmentBase == null)
            {
                throw new ArgumentNullException(nameof(sensitivityAdjustmentBase));
            }

            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            if(balanceModeManager==null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }

            this._balanceModeManager = balanceModeManager;

            _balance = balance;
            _adjustment = sensitivityAdjustmentBase;
            _recordService = recordService;

            StepLogs = new ObservableCollection<SensitivityMeasurement>();

            _adjustment.PropertyChanged += _adjustment_PropertyChanged;
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            //Prepare all settings
            _asyncRequest = AsyncRequest.None;
            // Each run starts with no result, an empty ResultString, no error and an empty step
            // log, so a repeated run does not show the previous values.
            Result = ExecutorResult.NotAvailable;
            ResultString = string.Empty;
            ErrorState = ErrorState.NoError;

            StepLogs.Clear();

            _semaphore = new SemaphoreSlim(0);

            //Start the adjustment
            try
            {
                // Registering Cancel on the outer token makes outer cancellation cancel the
                // sub-token too; both the registration and the source are disposed when the block
                // ends.
                using (_subTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                {

                    // Start status is read with the outer token, so Reset cannot interrupt it,
                    // only the activity's own cancellation can.
                    _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
                    _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);

                    await _adjustment.Execute(_subTaskCancellationToken.Token);

                    // The adjustment's ResultString uses a dot; it is rewritten with the current
                    // culture's decimal separator and a percent sign, so "0.05" becomes "0,05 %"
                    // under a culture that uses a comma.
                    if (!string.IsNullOrWhiteSpace(_adjustment.ResultString))
                    {
                        var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        ResultString = _adjustment.ResultString.Replace(".", decimalSeparator) + " %";
                    }

                    Result = _adjustment.Result;

                    // Passed, Timeout, Canceled, or Failed with error type Failed go through
                    // NewStateHandler, so the step log closes the last step. Other results, such
                    // as NotAvailable or Failed with another error type, only set State to
                    // ReadyToFinish and leave the log as it is.
                    if (Result == ExecutorResult.Passed || Result == ExecutorResult.Timeout || Result == ExecutorResult.Canceled || (Result == ExecutorResult.Failed && _adjustment.ErrorType()==EErrorType.Failed))
                    {
                        NewStateHandler(SensitivityAdjustmentState.ReadyToFinish);
                    }
                    else
                    {
                        State = SensitivityAdjustmentState.ReadyToFinish;
                    }

                    // Blocks until Finish, Reset or Repeat releases the semaphore, or until the
                    // sub-token is canceled, which throws OperationCanceledException.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // Outer cancellation ends the run as Canceled and Finished, so the record is still
                // written below. Cancelling only the sub-token, as Reset does while the adjustment
                // runs, marks the result Failed and leaves State as Reset set it.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = SensitivityAdjustmentState.Finished;
                }
                else
                {
                    Result = ExecutorResult.Failed;
                }
            }
            catch (Exception)
            {
                // Any other exception is rethrown after setting the fields. If the outer token was
                // canceled they become Canceled and Finished, otherwise NotAvailable,
                // AwaitingSettingsConfirmation and InstrumentBusy. The record steps below are then
                // skipped.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = SensitivityAdjustmentState.Finished;
                }
                else
                {
                    Result = ExecutorResult.NotAvailable;
                    State = SensitivityAdjustmentState.AwaitingSettingsConfirmation;
                    ErrorState = ErrorState.InstrumentBusy;
                }

                throw;
            }
            finally
            {
                _semaphore?.Dispose();
                _semaphore = null;
            }


            //Inspect the result and decide how to proceed from here onward
            if (State == SensitivityAdjustmentState.Finished)
            {
                // Finished is reached through Finish or outer cancellation; the record is written
                // before completion is raised.
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
            else if(_asyncRequest == AsyncRequest.Repeat)
            {
                // Repeat leaves State at Activated, so the finished run is recorded here without
                // raising completion.
                await CreateRecord(cancellationToken);
            }

            //Do not create record here..
            //If State is not Finished, the activity was either switched to another adjustment type after reset (mode switch)
            //or it is neccessary to reset the adjustment
        }



        /// <summary>
        /// Allowed only from ReadyToFinish, otherwise throws InvalidOperationException. It releases
        /// the waiting RunAsync into the record-and-complete path and detaches from the
        /// adjustment's notifications.
        /// </summary>
        public virtual void Finish()
        {
            if (State != SensitivityAdjustmentState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            State = SensitivityAdjustmentState.Finished;
            _semaphore?.Release();
            _adjustment.PropertyChanged -= _adjustment_PropertyChanged;
        }

        /// <summary>
        /// In any state other than ReadyToFinish it cancels the sub-token to stop Execute. A source
        /// already disposed by RunAsync throws ObjectDisposedException, which is only logged; other
        /// errors are logged and rethrown. It then sets Activated and releases the wait, so
        /// RunAsync ends without writing a record.
        /// </summary>
        public virtual void Reset()
        {
            if (State != SensitivityAdjustmentState.ReadyToFinish)
            {
                var logger = new Logging.Logger();
                try
                {
                    _subTaskCancellationToken?.Cancel();
                }
                catch (ObjectDisposedException exc)
                {
                    logger.Error(exc.Message);
                }
                catch (Exception exc)
                {
                    logger.Error(exc.Message);
                    throw;
                }
            }

            State = SensitivityAdjustmentState.Activated;
            _semaphore?.Release();
        }

        /// <summary>
        /// Does nothing unless State is ReadyToFinish. Setting the request flag makes RunAsync
        /// record the finished run, and setting _lastState to Activated keeps a later Activated
        /// notification out of the step log.
        /// </summary>
        public virtual void Repeat()
        {
            if (State != SensitivityAdjustmentState.ReadyToFinish)
            {
                return;
            }
            _asyncRequest = AsyncRequest.Repeat;
            State = SensitivityAdjustmentState.Activated;
            _lastState = State;
            _semaphore?.Release();
        }

        private void _adjustment_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes of the adjustment's State are forwarded; other property changes are
            // ignored.
            if (e.PropertyName == nameof(ISensitivityAdjustmentBase.State))
            {
                NewStateHandler(_adjustment.State);
            }
        }

        /// <summary>
        /// SwitchingMode and AwaitingApprovedModeSwitch update State without opening or closing a
        /// step log entry; every other state goes through UpdateStepLog first.
        /// </summary>
        protected void NewStateHandler(SensitivityAdjustmentState adjustmentState)
        {
            // A mode switch is not displayed as measurement step
            if (adjustmentState != SensitivityAdjustmentState.SwitchingMode && adjustmentState != SensitivityAdjustmentState.AwaitingApprovedModeSwitch)
            {
                UpdateStepLog(adjustmentState);
            }

            State = adjustmentState;
        }

      

        /// <summary>
        /// Closes the newest entry and opens one for the new state. Unless the newest entry is
        /// already Timeout, Canceled or Aborted, it is removed and re-added with an outcome taken
        /// from the adjustment's error type and the current time. Its properties raise no
        /// notification, so the removal and re-add are what make the collection report the change.
        /// Example: the log ends with TakingMeasurement InProgress and the error type is None; a
        /// switch to LoadingInternalWeight marks that entry Done and appends LoadingInternalWeight
        /// InProgress.
        /// </summary>
        private void UpdateStepLog(SensitivityAdjustmentState adjustmentState)
        {
            if (_lastState == adjustmentState)
            {
                return;
            }

            if (StepLogs.Count > 0)
            {
                var lastStepLog = StepLogs.Last();

                if (lastStepLog.StepState != SensitivityMeasurement.EnumStepState.Timeout
                    && lastStepLog.StepState != SensitivityMeasurement.EnumStepState.Canceled
                    && lastStepLog.StepState != SensitivityMeasurement.EnumStepState.Aborted)
                {
                    StepLogs.RemoveAt(StepLogs.Count - 1);

                    // ReferenceWeightTimeOut, None and any unlisted error type count as Done.
                    switch (_adjustment.ErrorType())
                    {
                        case EErrorType.TimeOut:
                            lastStepLog.StepState = SensitivityMeasurement.EnumStepState.Timeout;
                            break;
                        case EErrorType.Cancel:
                            lastStepLog.StepState = SensitivityMeasurement.EnumStepState.Canceled;
                            break;
                        case EErrorType.Aborted:
                            lastStepLog.StepState = SensitivityMeasurement.EnumStepState.Aborted;
                            break;
                        case EErrorType.BuiltinWeightNotSupported:
                        case EErrorType.AdjustmentNotAvailable:
                        case EErrorType.CalibrationAdjustmentLoadError:
                        case EErrorType.Busy:
                        case EErrorType.Failed:
                            lastStepLog.StepState = SensitivityMeasurement.EnumStepState.Failed;
                            break;
                        case EErrorType.ReferenceWeightTimeOut:
                        case EErrorType.None:
                        default:
                            lastStepLog.StepState = SensitivityMeasurement.EnumStepState.Done;
                            break;
                    }
                    
                    lastStepLog.Timestamp = DateTime.Now;
                    StepLogs.Add(lastStepLog);
                }
            }

            // ReadyToFinish only closes the last step; no entry is opened for it, and _lastState
            // keeps the previous step.
            if (adjustmentState == SensitivityAdjustmentState.ReadyToFinish)
            {
                return;
            }

            var newStepLog = new SensitivityMeasurement(adjustmentState, SensitivityMeasurement.EnumStepState.InProgress, DateTime.Now);
            StepLogs.Add(newStepLog);
            _lastState = adjustmentState;
        }

        protected virtual async Task CreateRecord(CancellationToken cancellationToken)
        {
            // Parts are appended between StartRecord and FinishRecord in this order: start balance
            // status, start adjustment status, end statuses read now, then the result statement.
            // The start parts come from RunAsync.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(_startCondition);
            _recordService.AppendPart(_startAdjustmentCondition);
            _recordService.AppendPart(await GetBalanceStatusAtEndAsync(Balance, cancellationToken));
            _recordService.AppendPart(await GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

            var statement = new FormattedResult();
            statement.AppendTitle(new Title() { Key = "Balance:OverallResultsTitle" });
            // The correction parameter is included only when RunAsync produced a formatted
            // ResultString.
            if (ResultString != string.Empty)
            {
                statement.AppendParameter(new TranslatableParameter() { Key = "Balance:Correction", Value = ResultString });
            }
            statement.AppendParameter(new TranslatableParameter() { Key = "Balance:Result", Value = EnumToTranslatableKey.GetKey(Result) });

            _recordService.AppendPart(statement);
            _recordService.FinishRecord();
        }

    }
}
