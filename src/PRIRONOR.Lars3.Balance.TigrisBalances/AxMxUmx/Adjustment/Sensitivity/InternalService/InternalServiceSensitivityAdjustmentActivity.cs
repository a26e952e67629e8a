/*
 * Runs the internal-service sensitivity adjustment as an activity. RunAsync switches the balance
 * mode through SwitchBalanceMode, queries the number of built-in weights and clears the previous
 * results. It then reads the start status and executes the adjustment under a cancellation source
 * linked to the caller's token. Afterwards it waits in Completed on a semaphore. Reset cancels or
 * releases that wait, and Finish sets the record request that RunAsync acts on afterwards.
 * _semaphore, _subTaskCancellationToken and _asyncRequest are thus shared between the running task
 * and those calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.InternalService
{
    // ReSharper disable once InconsistentNaming
    public class InternalServiceSensitivityAdjustmentActivity : PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity
    {
        /// <summary>
        /// Typed reference to the adjustment handed to the base, used by RunAsync for Execute,
        /// Result, ResultString and ErrorType.
        /// </summary>
        readonly ISensitivityAdjustmentBase _adjustment;

        public InternalServiceSensitivityAdjustmentActivity(IBalance balance,
                                                            IBalanceModeManager balanceModeManager,
                                                            InternalServiceSensitivityAdjustment serviceSensitivityAdjustment,
                                                            IRecordService recordService,
                                                            IBuiltInWeights builtInWeights,
                                                            PRIRONOR.Lars3.ICore core)
            : base(balance, balanceModeManager, serviceSensitivityAdjustment, recordService, builtInWeights, core)
        {
            // The check runs only after the base constructor has already received the same
            // argument.
            if(serviceSensitivityAdjustment == null)
            {
                throw new ArgumentNullException("serviceSensitivityAdjustment");
            }

            _adjustment = serviceSensitivityAdjustment;
        }

        /// <summary>
        /// Adjusting is set only after the base switch completes; if the base throws, RunAsync's
        /// catch sets Idle instead.
        /// </summary>
        protected override async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            await base.SwitchBalanceMode(cancellationToken);
            State = SensitivityAdjustmentState.Adjusting;
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = SensitivityAdjustmentState.Proceeding;

            try
            {
                await SwitchBalanceMode(cancellationToken);
            }
            catch(Exception ex)
            {
                // A failed switch returns to Idle and rethrows; only exceptions other than
                // cancellation set ErrorState to Error.
                State = SensitivityAdjustmentState.Idle;

                if(!(ex is OperationCanceledException))
                {
                    ErrorState = ErrorState.Error;
                }

                throw;
            }

            // Awaited with the caller's token outside any try, so a failure here propagates
            // without this method changing State or ErrorState.
            await GetNumberOfBuiltInWeights(cancellationToken);
            _asyncRequest = AsyncRequest.Nothing;
            Result = ExecutorResult.NotAvailable;
            ResultString = string.Empty;
            ErrorState = ErrorState.None;
            StepLogs.Clear();
            // With a count of zero, the wait below ends only through Release in Reset or a
            // cancelled sub-token.
            _semaphore = new SemaphoreSlim(0);

            try
            {
                // Register forwards a cancel of the caller's token, while Reset can cancel this
                // source alone; the catch blocks tell the two apart by the caller's token.
                using(_subTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                {


                    // Get the actual state of the balance.
                    _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
                    _startAdjustmentCondition = await RecordHelper
                                                             .GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);


                    // A Reset during the status reads ends the run here with no result or record;
                    // finally still disposes the semaphore.
                    if(_subTaskCancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    await _adjustment.Execute(_subTaskCancellationToken.Token);

                    var numberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat
                                                       .NumberDecimalSeparator;

                    if(!string.IsNullOrWhiteSpace(_adjustment.ResultString))
                    {
                        // Example: "0.8" under a culture with a comma decimal separator becomes
                        // "0,8 %"; a blank ResultString keeps the cleared value.
                        ResultString = _adjustment.ResultString.Replace(".", numberDecimalSeparator) + " %";
                    }
                    Result = _adjustment.Result;

                    // Passed, Failed and Canceled go through NewStateHandler with Completed; other
                    // results set State to Completed directly.
                    if(Result == ExecutorResult.Passed || Result == ExecutorResult.Failed ||
                       Result == ExecutorResult.Canceled ||
                       (Result == ExecutorResult.Failed && _adjustment.ErrorType() == EErrorType.Pattern))
                    {
                        NewStateHandler(SensitivityAdjustmentState.Completed);
                    }
                    else
                    {
                        State = SensitivityAdjustmentState.Completed;
                    }

                    // Holds the run in Completed until Reset releases the semaphore or cancels the
                    // sub-token.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // A caller-token cancel is an operator cancel; a sub-token cancel alone yields
                // Failed and is swallowed, so the record check below still runs.
                if(cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = SensitivityAdjustmentState.CancelledByOperator;
                }
                else
                {
                    Result = ExecutorResult.Failed;
                }
            }
            catch(Exception)
            {
                // Other exceptions are rethrown, so no record is written on this path; a cancelled
                // caller token still turns them into an operator cancel first.
                if(cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = SensitivityAdjustmentState.CancelledByOperator;
                }
                else
                {
                    Result = ExecutorResult.NotAvailable;
                    State = SensitivityAdjustmentState.CompletedWithException;
                    ErrorState = ErrorState.Error;
                }
                throw;
            }
            finally
            {
                _semaphore?.Dispose();
                _semaphore = null;
            }

            // An operator cancel always writes a record; otherwise a record is written only when
            // one was requested during the run (the user's Finish), which then completes.
            if(State == SensitivityAdjustmentState.CancelledByOperator)
            {
                await CreateRecord(cancellationToken);
                // RaiseCompleted is being triggered to update UI state
                RaiseCompleted();
            }
            else if(_asyncRequest == AsyncRequest.CreateRecord)
            {
                // Reached when Finish set the request while the run waited in Completed, and the
                // wait ended without an operator cancel.
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
        }

        public override void Reset()
        {
            // From any state but Completed the sub-token is cancelled; a failure such as
            // ObjectDisposedException from a source the run already disposed is logged as an
            // error.
            if(State != SensitivityAdjustmentState.Completed)
            {
                try
                {
                    _subTaskCancellationToken?.Cancel();
                }
                catch(Exception ex)
                {
                    Logging.Logger logger = new Logging.Logger();
                    logger.Error(ex);
                }
            }

            State = SensitivityAdjustmentState.Idle;

            // Releasing lets a run waiting in Completed leave its wait; it then writes a record
            // only if _asyncRequest already holds CreateRecord.
            _semaphore?.Release();
            // LastState keeps the Idle state this Reset leaves behind.
            LastState = State;
        }

        /// <summary>
        /// The adjustment ends in Completed: finishing it from there requests its record, which the
        /// run writes once the wait is released.
        /// </summary>
        public override void Finish()
        {
            // Outside Completed, Finish only defers to the base and leaves _asyncRequest
            // unchanged.
            if(State == SensitivityAdjustmentState.Completed)
            {
                _asyncRequest = AsyncRequest.CreateRecord;
                State = SensitivityAdjustmentState.ReadyToFinish;
            }

            base.Finish();
        }
    }
}
