/*
 * Runs an internal adjustment on the balance by sending the status command C3 through the SICS
 * client supplied at construction, then records in Result whether that run passed or failed.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Implements the <see cref="IInternalStandardAdjustment"/> interface.
    /// </summary>
    public class InternalStandardAdjustment : IInternalStandardAdjustment, IUniqueExtension
    {
        #region Data members
        private readonly ISicsClient _sicsClient;
        #endregion

        public InternalStandardAdjustment(ISicsClient sicsClient)
        {
            _sicsClient = sicsClient;
        }

        /// <summary>
        /// Gets the AdjustmentResult.
        /// </summary>
        public ExecutorResult Result { get; private set; }

        /// <summary>
        /// Executes the adjustment.
        /// </summary>
        public async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                var statusCommand = new StatusCommand(_sicsClient, "C3");
                statusCommand.TimeoutMs = 300 * 1000; // 5 minutes
                await statusCommand.ExecuteAsync(cancellationToken);
                Result = ExecutorResult.Passed;
            }
            catch (Exception)
            {
                // Any exception from the command marks the run as Failed and is then rethrown, so
                // the caller still sees the error while Result keeps the outcome of the last
                // attempt.
                Result = ExecutorResult.Failed;
                throw;
            }
        }
    }
}
