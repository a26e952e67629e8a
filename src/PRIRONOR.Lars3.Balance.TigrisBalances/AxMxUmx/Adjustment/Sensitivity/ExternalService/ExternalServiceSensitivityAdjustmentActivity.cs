/*
 * Drives an external-service sensitivity adjustment as an interactive activity. RunAsync puts the
 * balance into service mode and clears the previous run's results. It then reads the balance and
 * adjustment status at start, runs the adjustment under a cancellation source linked to the
 * caller's token, and formats the result. Afterwards it waits on a semaphore while the activity
 * sits in Completed. Reset releases or cancels that wait, and Finish sets the record request that
 * RunAsync checks once the wait is over. _semaphore, _subTaskCancellationToken and _asyncRequest
 * are the state shared between the running task and those calls.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
    {

        /// <summary>
        /// Typed reference to the same adjustment handed to the base, kept so RunAsync can call
        /// Execute, Result, ResultString and ErrorType on it directly.
        /// </summary>
        readonly ISensitivityAdjustmentBase _adjustment;
        public override string Name => PRIRONOR.Lars3.Balance.Properties.Text.ExternalServiceSensitivityAdjustment;

        public ExternalServiceSensitivityAdjustmentActivity(IBalance balance,
                                                            ExternalServiceSensitivityAdjustment adjustment,
                                                            IBalanceModeManager balanceModeManager,
                                                            ITestSpecificationProvider testSpecificationProvider,
                                                            IRecordService recordService,
                                                            ICore core)
            : base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
        {
            // The check runs only after the base constructor has already received the same
            // adjustment argument.
            if(adjustment == null)
            {
                throw new ArgumentNullException(nameof(adjustment));
            }

            _adjustment = adjustment;
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = SensitivityAdjustmentState.Proceeding;

            try
            {
                // The callback maps the mode manager's outcome to ServiceModeEnsured on Success
                // and to EnsuringBalanceModeFailed otherwise, which the view model uses to pick
                // its instruction text.
                await ((IBalanceModeManager)BalanceModeManager).EnsureModeAsync(_core, BalanceMode.Service,
                    state =>
                    {
                        State = state == BalanceModeManagerState.Success
                            ? SensitivityAdjustmentState.ServiceModeEnsured
                            : SensitivityAdjustmentState.EnsuringBalanceModeFailed;
                    }, cancellationToken);

                // Parent BalanceMode is in Service Mode, therefore update the state
                State = SensitivityAdjustmentState.Adjusting;
            }
            catch (Exception ex)
            {
                // Any failure while ensuring the mode returns the activity to Idle and rethrows;
                // cancellation leaves ErrorState alone, while every other exception sets it to
                // Error.
                State = SensitivityAdjustmentState.Idle;

                if (!(ex is OperationCanceledException))
                {
                    ErrorState = ErrorState.Error;
                }

                throw;
            }

            // The adjustment takes the conventional weight from settings as its reference,
            // matching UsingConventional; the assignments after it clear the previous run's
            // request, result, text, error and step logs.
            Adjustment.ReferenceWeight = Settings.ConventionalWeight;
            _asyncRequest = AsyncRequest.Nothing;
            Result = ExecutorResult.NotAvailable;
            ResultString = string.Empty;
            ErrorState = ErrorState.None;
            StepLogs.Clear();
            // Created with a count of zero, so the WaitAsync further down blocks until Reset
            // releases it or the sub-token is cancelled.
            _semaphore = new SemaphoreSlim(0);

            try
            {
                // Register forwards a cancel of the caller's token to the sub-token, but Reset can
                // cancel the sub-token alone; the catch blocks tell these apart by checking the
                // caller's token.
                using(_subTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                {

                    // Get the actual state of the balance.
                    _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
                    // Both start conditions are read with the caller's token rather than the
                    // sub-token and are kept in fields that outlive this method.
                    _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);


                    // A Reset during the status reads ends the run here with no result, state
                    // change or record; the finally block still disposes the semaphore.
                    if(_subTaskCancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Running under the sub-token lets Reset stop the adjustment without
                    // cancelling the caller's token.
                    await _adjustment.Execute(_subTaskCancellationToken.Token);

                    string numberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat
                                                       .NumberDecimalSeparator;

                    if(!string.IsNullOrWhiteSpace(_adjustment.ResultString))
                    {
                        // Example: under a culture whose decimal separator is a comma, a
                        // ResultString of "0.25" becomes "0,25 %"; an empty or whitespace value
                        // keeps the cleared empty string.
                        ResultString = _adjustment.ResultString.Replace(".", numberDecimalSeparator) + " %";
                    }

                    Result = _adjustment.Result;

                    // Passed, Failed and Canceled go through NewStateHandler with Completed; any
                    // other result, such as NotAvailable, sets State to Completed directly.
                    if(Result == ExecutorResult.Passed || Result == ExecutorResult.Failed ||
                       Result == ExecutorResult.Canceled ||
                       (Result == ExecutorResult.Failed && _adjustment.ErrorType() == EErrorType.Pattern))
                    {
                        this.NewStateHandler(SensitivityAdjustmentState.Completed);
                    }
                    else
                    {
                        State = SensitivityAdjustmentState.Completed;
                    }

                    // Holds the run in Completed until Reset releases the semaphore or cancels the
                    // sub-token; a sub-token cancel surfaces here as OperationCanceledException.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancel of the caller's token counts as an operator cancel; a cancel of the
                // sub-token alone, as from Reset, marks the result Failed and is swallowed, so the
                // code after the finally still runs.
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
                // Other exceptions are rethrown after the result is set, so the record code below
                // is never reached on this path; if the caller's token was cancelled meanwhile,
                // they are still reported as an operator cancel.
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
                // Nulling the field makes Reset's _semaphore?.Release() skip a semaphore that this
                // run has already disposed.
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
            else if (_asyncRequest == AsyncRequest.CreateRecord)
            {
                // Reached when Finish set the request while the run waited in Completed, and the
                // wait then ended without an operator cancel.
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            try
            {
                // The definition unit is read from the balance; any exception here, cancellation
                // included, is swallowed, and the unit falls back to kilograms.
                var unit = await Balance.GetDefinitionUnitAsync(cancellationToken);
                Settings.SetDefinitionUnit(unit);
            }
            catch
            {
                // Default needed when SICS Server is not available
                Settings.SetDefinitionUnit(PRIRONOR.Lars3.Balance.Weighing.Unit.Kilogram);
            }
        }

        public override void Reset()
        {
            // After a run ended with an exception, Reset only clears pending issues and restores
            // default settings, touching neither the token source nor the semaphore.
            if(State == SensitivityAdjustmentState.CompletedWithException)
            {
                _pendingIssueProvider.ClearIssues();
                Settings.ResetToDefaults();
                return;
            }

            // From any state other than Completed the sub-token is cancelled, stopping the
            // adjustment or the wait; Cancel on a source the run has already disposed throws
            // ObjectDisposedException, which is logged at debug level.
            if(State != SensitivityAdjustmentState.Completed)
            {
                try
                {
                    _subTaskCancellationToken?.Cancel();
                }
                catch(Exception ex)
                {
                    var logger = new Logging.Logger();
                    logger.Debug(ex.Message);
                }
            }

            State = SensitivityAdjustmentState.Idle;

            // Releasing ends a wait in Completed without cancellation, so the run continues past
            // its finally with whatever _asyncRequest then holds.
            _semaphore?.Release();

            // If State still reads Idle here, the activity moves to CompletedWithException and
            // settings are reset, so the next Reset takes the early-return path above.
            if(State == SensitivityAdjustmentState.Idle)
            {
                State = SensitivityAdjustmentState.CompletedWithException;
                Settings.ResetToDefaults();
            }

            // LastState keeps the state this Reset left the activity in.
            LastState = State;
        }

        /// <summary>
        /// The adjustment ends in Completed: finishing it from there requests its record, which the
        /// run writes once the wait is released.
        /// </summary>
        public override void Finish()
        {
            // In any other state Finish only defers to the base and leaves _asyncRequest
            // unchanged.
            if(State == SensitivityAdjustmentState.Completed)
            {
                _asyncRequest = AsyncRequest.CreateRecord;
                State = SensitivityAdjustmentState.ReadyToFinish;
            }

            base.Finish();
        }

        /// <summary>
        /// Paired with the ReferenceWeight assignment in RunAsync, which takes the conventional
        /// weight from settings.
        /// </summary>
        public override bool UsingConventional => true;
    }
}
