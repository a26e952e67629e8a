using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalUserSensitivity
{
    /// <summary>
    /// Internal sensitivity adjustment that reads the number of built-in weights before running
    /// and, on approved models, switches to Service mode.
    /// </summary>
    public class InternalUserSensitivityAdjustment : Balance.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustment, Balance.Adjustment.Sensitivity.InternalUserSensitivity.IIntUserSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;
        private readonly IBuiltInWeights _builtInWeights;
        private int _numberOfInternalWeights;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="InternalUserSensitivityAdjustment" /> class.
        /// </summary>
        /// <param name="sicsClient">SICS client.</param>
        /// <param name="builtInWeights">Built-in weights.</param>
        /// <param name="balance">Balance.</param>
        /// <param name="balanceModeManager">Balance mode manager.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="sicsClient"/>,
        /// <paramref name="builtInWeights"/> or
        /// <paramref name="balance"/> or
        /// <paramref name="balanceModeManager"/> is null.
        /// </exception>
        public InternalUserSensitivityAdjustment(ISicsClient sicsClient,
            IBuiltInWeights builtInWeights,
            IBalance balance,
            IBalanceModeManager balanceModeManager) 
            : base(sicsClient, balance, balanceModeManager)
        {
            if (sicsClient == null)
                throw new ArgumentNullException("sicsClient");
            if (builtInWeights == null)
                throw new ArgumentNullException("builtInWeights");

            _sicsClient = sicsClient;
            _builtInWeights = builtInWeights;
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token that allows for cancellation of the operation.
        /// </param>
        /// <returns>
        /// The task that represents the execution of the operation.
        /// </returns>
        /// <exception cref="OperationCanceledException">
        /// The operation was cancelled.
        /// </exception>
        public override async Task Execute(CancellationToken cancellationToken)
        {
            // The weight count is refreshed on every execution before the base sequence starts.
            _numberOfInternalWeights = await _builtInWeights.GetNumberOfWeights(cancellationToken);
            await base.Execute(cancellationToken);
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // Single-item responses are ignored without being passed to the base handler.
            if (data.Count == 1)
            {
                return;
            }

            // Only six-item responses are parsed; any other count except one throws
            // ResponseParsingException.
            if (data.Count !=  6)
                throw new ResponseParsingException();

            base.OnNewResponse(data);
        }

        /// <summary>
        /// Ensures that balance is in the required balance mode.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token that allows for cancellation of the operation.
        /// </param>
        /// <returns>
        /// The task that represents the execution of the operation.
        /// </returns>
        /// <exception cref="OperationCanceledException">
        /// The operation was cancelled.
        /// </exception>
        public override async Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            // Approved models require Service mode; State is set to BalanceSwitched from the mode
            // manager callback.
            if (await Balance.IsApprovedModel(cancellationToken))
            {
                await base.BalanceModeManager.EnsureModeAsync(BalanceMode.Service, (BalanceModeManagerState state) =>
                {
                    State = SensitivityAdjustmentState.BalanceSwitched;
                }, cancellationToken);
            }
            else {
                // Other models use the base mode selection.
                await base.EnsureModeAsync(cancellationToken);
            }
        }
    }
}
