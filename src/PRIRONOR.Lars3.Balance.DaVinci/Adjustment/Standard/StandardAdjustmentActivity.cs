using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Standard
{
    /// <summary>
    /// Represents an activity to take and perform a calibration adjustment.
    /// </summary>
    public class StandardAdjustmentActivity : Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentActivity
    {
        #region Fields
        
        private readonly IBalance _balance;
        public bool IsApproved = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="StandardAdjustmentActivity" /> class.
        /// </summary>
        /// <param name="balance">Balance.</param>
        /// <param name="balanceModeManager">Balance mode manager.</param>
        /// <param name="adjustment">Standard adjustment.</param>
        /// <param name="testSpecificationProvider">Test specification provider.</param>
        /// <param name="recordService">Record service.</param>
        /// <param name="builtInWeights">Built-in weights.</param>
        /// <param name="core">Core application.</param>
        public StandardAdjustmentActivity(IBalance balance,
                                          IBalanceModeManager balanceModeManager,
                                          IStandardAdjustment adjustment,
                                          ITestSpecificationProvider testSpecificationProvider,
                                          IRecordService recordService, 
                                          IBuiltInWeights builtInWeights,
                                          ICore core) 
            : base(balance, balanceModeManager, adjustment, testSpecificationProvider, recordService, builtInWeights, core)
        {
            _balance = balance;
        }

        #endregion

        /// <summary>
        /// Handles the activation operation.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token that allows for cancellation of the operation.
        /// </param>
        /// <returns>
        /// The task that represents the execution of the operation.
        /// </returns>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);

            // The approved-model flag is read after base activation completes and is later used by
            // the view model to pick the failure message.
            IsApproved = await _balance.IsApprovedModel(cancellationToken);
        }

        /// <summary>
        /// Handles the run operation.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token that allows for cancellation of the operation.
        /// </param>
        /// <returns>
        /// The task that represents the execution of the operation.
        /// </returns>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Resets all per-run state so that a repeated run starts from clean results, logs and
            // semaphore.
            State = StandardAdjustmentState.CreatingRecordFiles;

            _semaphore = new SemaphoreSlim(0);
            _asyncRequest = AsyncRequest.None;
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.None;
            StepLogs.Clear();

           // The balance mode is switched before the cancellation source exists, so a cancellation
           // during switching is not mapped to a result here.
           await SwitchBalanceMode(cancellationToken);

            using (_subTaskCancellationToken = new CancellationTokenSource())
            {
                CancellationTokenRegistration registration = default(CancellationTokenRegistration);

                try
                {
                    // Links the outer token to the sub-task source so that cancelling the activity
                    // also cancels the adjustment and the final wait.
                    registration = cancellationToken.Register(_subTaskCancellationToken.Cancel);

                    // Read number of built-in weights for record
                    _settings.NumberOfInternalWeights = await _builtInWeights.GetNumberOfWeights(_subTaskCancellationToken.Token);

                    await StatusStartRecord(cancellationToken);

                    _adjustment.ReferenceWeight = Settings.ConventionalWeight;

                    await _adjustment.Execute(_subTaskCancellationToken.Token);

                    Result = _adjustment.Result;

                    // Succeeded, TimedOut and Cancelled go through NewStateHandler, while None and
                    // Failed set ReadyToFinish directly without it.
                    switch (Result)
                    {
                        case ExecutorResult.Passed:
                        case ExecutorResult.Timeout:
                        case ExecutorResult.Canceled:
                            {
                                NewStateHandler(StandardAdjustmentState.ReadyToFinish);

                                break;
                            }
                        case ExecutorResult.NotAvailable:
                        case ExecutorResult.Failed:
                            {
                                State = StandardAdjustmentState.ReadyToFinish;

                                break;
                            }
                    }

                    // Blocks until the semaphore is released elsewhere or the sub-task token is
                    // cancelled; it starts at zero, so nothing passes before a release.
                    await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
                }
                catch (TimeoutException)
                {
                    Result = ExecutorResult.Timeout;
                    State = StandardAdjustmentState.Failed;
                }
                catch (OperationCanceledException)
                {
                    // A cancellation not requested through the outer token comes from the sub-task
                    // source alone and counts as Failed without changing State.
                    Result = cancellationToken.IsCancellationRequested ? ExecutorResult.Canceled : ExecutorResult.Failed;

                    if (Result == ExecutorResult.Canceled)
                    {
                        State = StandardAdjustmentState.Failed;
                    }
                }
                catch (Exception)
                {
                    // Any other exception is treated as cancellation if the outer token was
                    // cancelled; otherwise the error state is set and the exception is rethrown,
                    // skipping the cleanup below.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Result = ExecutorResult.Canceled;
                        State = StandardAdjustmentState.Failed;
                    }
                    else
                    {
                        Result = ExecutorResult.NotAvailable;
                        State = StandardAdjustmentState.Error;
                        ErrorState = ErrorState.UnhandledException;

                        throw;
                    }
                }
                finally
                {
                    registration.Dispose();
                }
            }

            if (_semaphore != null)
            {
                _semaphore.Dispose();
                _semaphore = null;
            }

            // A failed run, and one the user finished (Finish sets Finished), writes its record and
            // completes; otherwise a record is written only when Repeat was requested while
            // waiting.
            if (State == StandardAdjustmentState.Failed || State == StandardAdjustmentState.Finished)
            {
                await CreateRecord(cancellationToken);
                RaiseCompleted();
            }
            else if (_asyncRequest == AsyncRequest.Repeat)
            {
                await CreateRecord(cancellationToken);
            }
        }
    }
}
