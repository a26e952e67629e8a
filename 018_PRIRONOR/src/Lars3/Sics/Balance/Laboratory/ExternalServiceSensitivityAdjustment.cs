using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The sensitivity adjustment of the laboratory balance with an external weight in service
    /// mode: XP0624 with the reference weight in gram. The balance reports each step as
    /// "XP0624 B step kind unit weight correction" (read by the base class) and ends with
    /// "XP0624 A".
    /// </summary>
    public class ExternalServiceSensitivityAdjustment : ServiceSensitivityAdjustmentBase, IExtServiceSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;

        public ExternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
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
                // The operator loads and unloads the weight during the command.
                await new ListReadCommand(_sicsClient, OnNewResponse, "XP0624") { TimeoutMs = 180000 }
                    .AddArgument(ReferenceWeight.Gram)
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
