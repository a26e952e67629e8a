/*
 * Runs a factory zero adjustment on a balance as a startable activity, exposes its progress
 * through State and ErrorState, and writes a record of balance and adjustment status before and
 * after the run. RunAsync switches the instrument mode, captures the start status, executes the
 * adjustment and then parks on a semaphore until Finish, Reset, Repeat or deactivation releases
 * it. State changes that the adjustment reports are mirrored into State through the
 * PropertyChanged subscription made in the constructor. Reset cancels only an inner token source,
 * so RunAsync can tell a reset apart from a cancelled workflow when cancellation arrives. A record
 * is written after the wait only when the run ended Finished or a repeat was requested.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Adjustment.FactoryZero
{
    public class FactoryZeroAdjustmentActivity : StartableActivity
    {
        /// <summary>
        /// Repeat sets this from a caller while RunAsync is parked on the semaphore, and RunAsync
        /// reads it after the wait. It is reset to None at the start of each run.
        /// </summary>
        private volatile AsyncRequest _asyncRequest;
        private readonly IRecordService _recordService;
        private readonly IBalance _balance;

        private ErrorState _errorState;
        private FactoryZeroAdjustmentState _state;
        private readonly IFactoryZeroAdjustment _adjustment;

        /// <summary>
        /// Inner token source for one run. The workflow token cancels it through a registration,
        /// and Reset can cancel it directly. It is null outside RunAsync's try block.
        /// </summary>
        private CancellationTokenSource _subTaskCancellationToken;
        /// <summary>
        /// Created per run with a count of zero, so RunAsync blocks until Finish, Reset, Repeat or
        /// OnDeactivate releases it. It is null outside a run, which turns those releases into
        /// no-ops.
        /// </summary>
        private SemaphoreSlim _semaphore;

        /// <summary>
        /// Status snapshots taken at the start of RunAsync; CreateRecord reuses them as the first
        /// two record parts.
        /// </summary>
        private NamedRecordPart _startCondition;
        private NamedRecordPart _startAdjustmentCondition;

        private readonly ICore _core;
        public override string Name => Text.SetFactoryZeroAdjustmentTitle;

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged("ErrorState");
                }
            }
        }

        public FactoryZeroAdjustmentState State
        {
            get { return _state; }
            private set
            {
                if (value == _state)
                {
                    return;
                }
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Maps the adjustment's error type to localized text. Any error type not listed yields an
        /// empty string.
        /// </summary>
        public string GetErrorMessage()
        {
            var errorMessage = string.Empty;
            switch (_adjustment.ErrorType())
            {
                case EErrorType.TimeOut:
                    errorMessage = Text.Timeout;
                    break;
                case EErrorType.Cancel:
                    errorMessage = Text.Canceled;
                    break;
                case EErrorType.BuiltinWeightNotSupported:
                    errorMessage = Text.BuiltInWeightNotSupported;
                    break;
                case EErrorType.AdjustmentNotAvailable:
                    errorMessage = Text.AdjustmentNotAvailable;
                    break;
                case EErrorType.CalibrationAdjustmentLoadError:
                    errorMessage = Text.CalibrationAdjustmentLoadError;
                    break;
                case EErrorType.Busy:
                    errorMessage = Text.Busy;
                    break;
                case EErrorType.Failed:
                    errorMessage = Text.TestResultFailed;
                    break;
                default:
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// All four dependencies are required. The subscription made here is removed again by
        /// Finish or OnDeactivate.
        /// </summary>
        public FactoryZeroAdjustmentActivity(IBalance balance, IFactoryZeroAdjustment adjustment, ICore core, IRecordService recordService)
        {
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (adjustment == null)
            {
                throw new ArgumentNullException(nameof(adjustment));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }
            _balance = balance;
            _adjustment = adjustment;
            _core = core;
            _recordService = recordService;
            
            _adjustment.PropertyChanged += _adjustment_PropertyChanged;
        }

        /// <summary>
        /// Refuses to start unless the core reports Connected.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = FactoryZeroAdjustmentState.AdjustmentProceeding;

            try
            {
                // If the mode switch fails, State goes back to Activated. A cancellation is
                // rethrown without flagging the instrument as busy, and any other error sets
                // InstrumentBusy.
                await _adjustment.EnsureModeAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                State = FactoryZeroAdjustmentState.Activated;
                if (!(ex is OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }

            // Per-run values are reset only after the mode switch succeeded, so a failed switch
            // leaves the previous run's Result and ErrorState in place.
            _asyncRequest = AsyncRequest.None;
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
            _semaphore = new SemaphoreSlim(0);

            try
            {
                // Cancelling the workflow token also cancels the inner source. The registration is
                // disposed before the source.
                using (_subTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                {
                    _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
                    _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);

                    // Executes with the inner token so that Reset can abort the adjustment without
                    // cancelling the workflow.
                    await _adjustment.Execute(_subTaskCancellationToken.Token);

                    Result = _adjustment.Result;

                    // Either branch ends in ReadyToFinish, which is the state Finish and Repeat
                    // require and in which Reset only releases the wait.
                    if (Result == ExecutorResult.Passed || Result == ExecutorResult.NotAvailable || Result == ExecutorResult.Failed || (Result == ExecutorResult.Failed && _adjustment.ErrorType() == EErrorType.Failed))
                    {
                        NewStateHandler(FactoryZeroAdjustmentState.ReadyToFinish);
                    }
                    else
                    {
                        State = FactoryZeroAdjustmentState.ReadyToFinish;
                    }

                    // Parks here until a release. If Reset cancels the inner token instead,
                    // WaitAsync throws OperationCanceledException.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token); //wait for repeat or finish
                }
            }
            catch (OperationCanceledException) //the adjustment has been canceled or timeout
            {
                // A cancelled workflow ends the activity as Finished, so a record is written
                // below. A cancellation caused by Reset leaves State as Reset set it and writes
                // nothing.
                if (cancellationToken.IsCancellationRequested)
                {
                    //the whole workflow has been canceld
                    Result = ExecutorResult.Failed;
                    State = FactoryZeroAdjustmentState.Finished;
                }
                else
                {
                    Result = ExecutorResult.Failed;
                }
               
            }
            catch (Exception)
            {
                // Other failures while the workflow is still live put the activity back to
                // Activated with InstrumentBusy and are rethrown, so the record step below is
                // skipped.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Failed;
                    State = FactoryZeroAdjustmentState.Finished;
                }
                else
                {
                    Result = ExecutorResult.NotAvailable;
                    State = FactoryZeroAdjustmentState.Activated;
                    ErrorState = ErrorState.InstrumentBusy;
                    
                }
                throw;
            }
			finally
			{
                // Clearing these fields makes later calls to Finish, Reset, Repeat and
                // OnDeactivate skip their release and cancel.
                _semaphore?.Dispose();
                _semaphore = null;
                _subTaskCancellationToken = null;
            }

            // Finish sets Finished and releases, so a record is written and completion raised.
            // Repeat sets Activated with a Repeat request, so a record is written without
            // completing. Reset leaves the request at None, so nothing is written.
            if (State == FactoryZeroAdjustmentState.Finished)
            {
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
            else if (_asyncRequest == AsyncRequest.Repeat)
            {
                await CreateRecord(cancellationToken);
            }
        }

        /// <summary>
        /// Releasing lets a parked RunAsync return. Completion is raised here whatever state the
        /// run is in.
        /// </summary>
        protected override void OnDeactivate()
        {
            _semaphore?.Release();
            _adjustment.PropertyChanged -= _adjustment_PropertyChanged;
            RaiseCompleted();
        }
        
        /// <summary>
        /// Only valid in ReadyToFinish. State is set before the release so that RunAsync sees
        /// Finished after its wait.
        /// </summary>
        public virtual void Finish()
        {
            if (State != FactoryZeroAdjustmentState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            
            State = FactoryZeroAdjustmentState.Finished;
            _semaphore?.Release();
            _adjustment.PropertyChanged -= _adjustment_PropertyChanged;
        }

        /// <summary>
        /// Outside ReadyToFinish the run is still executing, so the inner token is cancelled to
        /// abort it. In ReadyToFinish the release alone ends the wait.
        /// </summary>
        public virtual void Reset()
        {
            if (State != FactoryZeroAdjustmentState.ReadyToFinish)
            {
                _subTaskCancellationToken?.Cancel();
            }

            State = FactoryZeroAdjustmentState.Activated;
            _semaphore?.Release();
        }

        /// <summary>
        /// Silently ignored outside ReadyToFinish. The request is stored before the release so that
        /// RunAsync reads Repeat after its wait.
        /// </summary>
        public virtual void Repeat()
        {
            if (State != FactoryZeroAdjustmentState.ReadyToFinish)
            {
                return;
            }
            _asyncRequest = AsyncRequest.Repeat;
            State = FactoryZeroAdjustmentState.Activated;
             _semaphore?.Release();
        }

        /// <summary>
        /// Only the adjustment's State changes are forwarded; its other property changes are
        /// ignored.
        /// </summary>
        private void _adjustment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                NewStateHandler(_adjustment.State);
            }
        }

        protected void NewStateHandler(FactoryZeroAdjustmentState adjustmentState)
        {
            State = adjustmentState;
        }

        /// <summary>
        /// Relies on the start snapshots taken by RunAsync, while the end snapshots are read now.
        /// The overall result says Yes only for Passed, so NotAvailable and Failed both record No.
        /// </summary>
        protected virtual async Task CreateRecord(CancellationToken cancellationToken)
        {
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(_startCondition);
            _recordService.AppendPart(_startAdjustmentCondition);
            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, cancellationToken));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, cancellationToken));
            var result = new FormattedResult();
            result.AppendTitle(new Title{Key = "Balance:OverallResultsTitle"});
            result.AppendParameter(new TranslatableParameter{Key = "Balance:Successful",Value = Result == ExecutorResult.Passed ? "Balance:Yes" : "Balance:No"});
            _recordService.AppendPart(result);

            _recordService.FinishRecord();
        }
    }
}
