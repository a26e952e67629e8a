/*
 * Runs the external-user sensitivity adjustment as an activity. The adjustment ensures the balance
 * mode itself. RunAsync then clears the previous results and reads the balance and adjustment
 * status at start. It executes the adjustment under a cancellation source linked to the caller's
 * token, formats the result and waits in Completed on a semaphore. Reset cancels or releases that
 * wait, and Finish sets the record request that RunAsync checks once the wait is over. _semaphore,
 * _subTaskCancellationToken and _asyncRequest carry this shared state between the running task and
 * those calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalUser
{
	// ReSharper disable once InconsistentNaming
    public class ExternalUserSensitivityAdjustmentActivity : PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity
    {		
		public ExternalUserSensitivityAdjustmentActivity(IBalance balance,
			IExtUserSensitivityAdjustment adjustment,
			IBalanceModeManager balanceModeManager,
			ITestSpecificationProvider testSpecificationProvider,
			IRecordService recordService,
            ICore core)
            : base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
		{
		}

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = SensitivityAdjustmentState.Proceeding;

            try
            {
                // Mode switching is delegated to the adjustment, and this method does not set
                // Adjusting afterwards.
                await Adjustment.EnsureModeAsync(cancellationToken);
            }
            catch (ConnectorException ex)
            {
                var logger = new Logger();
                logger.Debug(ex);
                // A connector failure after service mode was already ensured ends the activity in
                // CompletedWithException with an error; in any other state the failure is only
                // logged and rethrown, leaving State as it was.
                if (State == SensitivityAdjustmentState.ServiceModeEnsured)
                {
                    State = SensitivityAdjustmentState.CompletedWithException;
                    ErrorState = ErrorState.Error;
                }

                throw;
            }
            catch (Exception ex)
            {
                var logger = new Logger();
                logger.Debug(ex);
                // Any other failure, cancellation included, returns to Idle; only exceptions other
                // than cancellation set ErrorState to Error.
                State = SensitivityAdjustmentState.Idle;

                if(!(ex is OperationCanceledException))
                {
                    ErrorState = ErrorState.Error;
                }

                throw;
            }

            // The adjustment takes its reference from the conventional weight in settings; the
            // lines after it clear the previous run's request, result, text, error and step logs.
            Adjustment.ReferenceWeight = Settings.ConventionalWeight;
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
                // Reset can cancel this source alone, while Register forwards a cancel of the
                // caller's token; the catch blocks tell the two apart by checking the caller's
                // token.
                using(_subTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                {


                    // Get the actual state of the balance.
                    _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
                    _startAdjustmentCondition = await RecordHelper
                                                            .GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);


                    // If Reset cancelled during the status reads, the run ends without result,
                    // state change or record; finally still disposes the semaphore.
                    if(_subTaskCancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    await Adjustment.Execute(_subTaskCancellationToken.Token);

                    var numberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat
                                                       .NumberDecimalSeparator;

                    if(!string.IsNullOrWhiteSpace(Adjustment.ResultString))
                    {
                        // Example: "1.5" under a culture with a comma decimal separator becomes
                        // "1,5 %".
                        ResultString = Adjustment.ResultString.Replace(".", numberDecimalSeparator) + " %";
                    }
                    Result = Adjustment.Result;

                    // Passed, Failed and Canceled go through NewStateHandler with Completed; any
                    // other result sets State to Completed directly.
                    if(Result == ExecutorResult.Passed || Result == ExecutorResult.Failed ||
                       Result == ExecutorResult.Canceled ||
                       (Result == ExecutorResult.Failed && Adjustment.ErrorType() == EErrorType.Pattern))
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
                // An operator cancel comes from the caller's token; a sub-token cancel alone, as
                // from Reset, yields Failed and is swallowed, so the record check below still
                // runs.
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

            // An operator cancel always writes a record and raises Completed; otherwise only an
            // explicit request (the user's Finish) writes one and raises Completed.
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
            // After an exception ended the run, only pending issues and settings are reset; the
            // token source and semaphore are left alone.
            if(State == SensitivityAdjustmentState.CompletedWithException)
            {
                _pendingIssueProvider.ClearIssues();
                Settings.ResetToDefaults();
                return;
            }
            // Outside Completed the sub-token is cancelled; an ObjectDisposedException from a
            // source the run already disposed is logged at debug level.
            if(State != SensitivityAdjustmentState.Completed)
            {
                try
                {
                    _subTaskCancellationToken?.Cancel();
                }
                catch(Exception ex)
                {
                    var logger = new Logger();
                    logger.Debug(ex.Message);
                }
            }

            State = SensitivityAdjustmentState.Idle;

            // Releasing ends a wait in Completed without cancellation; the run then writes a
            // record only if _asyncRequest already holds CreateRecord.
            _semaphore?.Release();


            // If State still reads Idle here, the activity moves to CompletedWithException with
            // default settings, so the next Reset takes the early return.
            if (State == SensitivityAdjustmentState.Idle)
            {
                State = SensitivityAdjustmentState.CompletedWithException;
                Settings.ResetToDefaults();
            }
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
