using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.InternalService
{
    /// <summary>
    /// The sensitivity adjustment with the built-in weights in service mode: XP0624 without a
    /// weight. The balance reports each step as "XP0624 B step kind unit weight correction" with
    /// an empty weight (read by <see cref="SensitivityAdjustmentBase"/>) and ends with "XP0624 A".
    /// The balance families bind it with a class of their own.
    /// </summary>
    public abstract class InternalServiceSensitivityBaseAdjustment : ServiceSensitivityAdjustmentBase, IIntServiceSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;

        protected InternalServiceSensitivityBaseAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// A refused adjustment gives Failed with AdjustmentError; a broken connection or a cancel
        /// is passed on.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            ResultString = string.Empty;
            TypeOfError = EErrorType.NoError;
            try
            {
                await new ListReadCommand(_sicsClient, OnNewResponse, "XP0624") { TimeoutMs = 180000 }
                    .ExecuteAsync(cancellationToken, true);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException)
            {
                TypeOfError = EErrorType.AdjustmentError;
                Result = ExecutorResult.Failed;
            }
        }

        /// <summary>
        /// The closing "A" line has no step.
        /// </summary>
        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            if (data.Count == 1)
            {
                return;
            }

            if (data.Count != 6)
            {
                throw new ResponseParsingException();
            }

            base.OnNewResponse(data);
        }
    }
}
