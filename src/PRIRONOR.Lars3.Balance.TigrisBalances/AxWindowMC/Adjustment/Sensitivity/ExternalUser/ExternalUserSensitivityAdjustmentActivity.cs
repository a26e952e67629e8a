/*
 * Runs an external-user sensitivity adjustment for AxWindowMC balances as a flow tracked in State.
 * RunAsync ensures the balance mode and copies the conventional weight into the adjustment. It
 * then captures the start conditions, executes the adjustment and publishes its result. After that
 * it waits on a semaphore in WaitConfirmation. The wait ends when Reset releases the semaphore or
 * when a token is cancelled. Reset and Finish share _semaphore, _subTaskCancellationToken and
 * _asyncRequest with a running RunAsync, so what they do depends on how far RunAsync has got.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustmentActivity : 
        global::PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity
    {

        /// <summary>
        /// These are the AxWindowMC settings from the ExternalService namespace. ConventionalWeight
        /// is therefore held to 30 to 100 % of Capacity2 before RunAsync copies it into the
        /// adjustment.
        /// </summary>
        public override ExternalSensitivityAdjustmentSettings Settings =>
            _settings ?? (_settings = new ExternalService.ExternalSensitivityAdjustmentSettings());

        public ExternalUserSensitivityAdjustmentActivity(IBalance balance, IExtUserSensitivityAdjustment adjustment,
            IBalanceModeManager balanceModeManager, ITestSpecificationProvider testSpecificationProvider,
            IRecordService recordService, ICore core) : 
            base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
        {
        }

        /// <summary>
        /// RunAsync works in two phases. The first is mode setup, whose failures set a state and
        /// rethrow. The second is the measured run ending in the semaphore wait, and its outcome
        /// decides after the finally block whether a record is written.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = SensitivityAdjustmentState.Started;

            try
            {
                await Adjustment.EnsureModeAsync(cancellationToken);
            }
            catch (ConnectorException e)
            {
                Logger log = new Logger();
                log.Debug(e);

                // The balance is only marked Completed with an initialization failure if the
                // failure came while still Started; otherwise the state stays as it was.
                if (State == SensitivityAdjustmentState.Started)
                {
                    State = SensitivityAdjustmentState.Completed;
                    ErrorState = ErrorState.InitializationFailure;
                }

                throw;
            }
            catch (Exception e)
            {
                Logger log = new Logger();
                log.Debug(e);

                // Any other failure, including cancellation, resets State to Undefined. Only
                // failures that are not cancellations also mark InitializationFailure.
                State = SensitivityAdjustmentState.Undefined;

                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.InitializationFailure;
                }

                throw;
            }

            // The adjustment weighs against the user's conventional weight, and all run state left
            // from a previous run is cleared before the run starts.
            Adjustment.ReferenceWeight = Settings.ConventionalWeight;
            _asyncRequest = AsyncRequest.None;
            Result = ExecutorResult.NotAvailable;
            ResultString = string.Empty;
            ErrorState = ErrorState.Undefined;
            StepLogs.Clear();
            // The semaphore starts with a count of zero, so the WaitAsync below blocks until
            // something calls Release, as Reset does, or until the sub-task token is cancelled.
            _semaphore = new SemaphoreSlim(0);
            try
            {
                // Cancelling the caller's token also cancels this sub-task source, while Reset can
                // cancel the sub-task source on its own. The catch blocks tell the two cases apart
                // by checking the caller's token.
                using (_subTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
                {
                    _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
                    _startAdjustmentCondition =
                        await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);

                    // A cancellation that arrived while the start conditions were being read exits
                    // RunAsync here, without executing and without a record. The finally block
                    // still disposes the semaphore.
                    if (_subTaskCancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    await Adjustment.Execute(_subTaskCancellationToken.Token);

                    if (!string.IsNullOrWhiteSpace(Adjustment.ResultString))
                    {
                        // The adjustment's result text uses '.' as its decimal separator. It is
                        // converted to the current culture and given a " %" suffix, so "0.012"
                        // becomes "0,012 %" under a comma culture.
                        string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        ResultString = Adjustment.ResultString.Replace(".", decimalSeparator) + " %";
                    }

                    Result = Adjustment.Result;

                    // Because && binds tighter than ||, the Passed branch counts only when
                    // repeatability was exceeded. Failed, Attention, Canceled and that case go
                    // through NewStateHandler. Every other result sets WaitConfirmation directly.
                    if (Result == ExecutorResult.Failed || Result == ExecutorResult.Attention ||
                        Result == ExecutorResult.Canceled ||
                        Result == ExecutorResult.Passed &&
                        Adjustment.ErrorType() == EErrorType.RepeatabilityExceeded)
                    {
                        NewStateHandler(SensitivityAdjustmentState.WaitConfirmation);
                    }
                    else
                    {
                        State = SensitivityAdjustmentState.WaitConfirmation;
                    }

                    // The run stays parked in WaitConfirmation until the semaphore is released or
                    // the sub-task token is cancelled.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation by the caller marks the run Canceled. A cancellation only through
                // the sub-task source, which Reset does outside WaitConfirmation and Completed,
                // leaves the result Passed.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = SensitivityAdjustmentState.Canceled;
                }
                else
                {
                    Result = ExecutorResult.Passed;
                }
            }
            catch (Exception)
            {
                // Other errors set a final state and are then rethrown. A cancellation by the
                // caller still takes priority over marking InitializationFailure.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = SensitivityAdjustmentState.Canceled;
                }
                else
                {
                    Result = ExecutorResult.NotAvailable;
                    State = SensitivityAdjustmentState.Completed;
                    ErrorState = ErrorState.InitializationFailure;
                }

                throw;
            }
            finally
            {
                // The semaphore is cleared on every exit, so a later Reset's _semaphore?.Release()
                // does nothing.
                _semaphore?.Dispose();
                _semaphore = null;
            }

            // A cancelled run is always recorded and completed here; otherwise a record is created
            // only when one was requested during the run (the user's Finish), which then completes.
            if (State == SensitivityAdjustmentState.Canceled)
            {
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
            else if (_asyncRequest == AsyncRequest.CreateRecord)
            {
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
        }

        /// <summary>
        /// Reset's behaviour depends on State. In Completed it only clears pending issues and
        /// resets settings. In WaitConfirmation it releases the waiting run. In any other state it
        /// first cancels the sub-task token. In the last two cases State passes through Undefined
        /// and ends at Completed with settings reset.
        /// </summary>
        public override void Reset()
        {
            switch (State)
            {
                case SensitivityAdjustmentState.Completed:
                    _pendingIssueProvider.ClearIssues();
                    Settings.ResetToDefaults();
                    return;
                case SensitivityAdjustmentState.WaitConfirmation:
                    break;
                default:
                    try
                    {
                        // Exceptions from Cancel are logged and swallowed so that Reset still
                        // finishes. One example is ObjectDisposedException from a source already
                        // disposed by RunAsync's using block.
                        _subTaskCancellationToken?.Cancel();
                    }
                    catch (Exception e)
                    {
                        Logger log = new Logger();
                        log.Debug(e.Message);
                    }

                    break;
            }

            State = SensitivityAdjustmentState.Undefined;
            _semaphore?.Release();
            // Completed is set only if State is still Undefined after the release, so a state set
            // in between is kept.
            if (State == SensitivityAdjustmentState.Undefined)
            {
                State = SensitivityAdjustmentState.Completed;
                Settings.ResetToDefaults();
            }
        }

        /// <summary>
        /// The adjustment ends in WaitConfirmation: finishing it from there requests its record, which the
        /// run writes once the wait is released.
        /// </summary>
        public override void Finish()
        {
            if (State == SensitivityAdjustmentState.WaitConfirmation)
            {
                _asyncRequest = AsyncRequest.CreateRecord;
                State = SensitivityAdjustmentState.ReadyToFinish;
            }

            base.Finish();
        }
    }
}
