/*
 * Performs an external service sensitivity adjustment by reading a SICS list response and passing
 * each line through a filter to the base class's response handling.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.WKC.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustment
        : ServiceSensitivityAdjustmentBase
            , IExtServiceSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;

        public ExternalServiceSensitivityAdjustment(
            [NotNull] ISicsClient sicsClient,
            [NotNull] IBalance balance, 
            [NotNull] IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            if (sicsClient == null)
                throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// Lines with one field are skipped and lines with six fields go to the base handler. Any
        /// other count throws ResponseParsingException, which aborts the read, so the order and
        /// shape of the balance's lines decide whether the adjustment completes.
        /// </summary>
        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            switch (data.Count)
            {
                case 1:
                    // This is another command, just ignore it

                    break;
                case 6:
                    base.OnNewResponse(data);

                    break;
                default:
                    throw new ResponseParsingException();
            }
        }

        public override async Task Execute(CancellationToken cancellationToken)
        {
            // The command is created with only the client and the callback, and Execute finishes
            // when ReadDataAsync completes.
            await ListReadCommand
                .Create(_sicsClient, OnNewResponse)
                .ReadDataAsync(cancellationToken);
        }
    }
}
