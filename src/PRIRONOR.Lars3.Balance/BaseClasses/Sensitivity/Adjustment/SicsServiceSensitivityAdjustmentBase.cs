using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    /// <summary>
    /// The sensitivity adjustment in service mode over SICS: XP0624 with the arguments of
    /// <see cref="AddArguments"/>. The balance reports each step as "XP0624 B step kind unit weight
    /// correction" (read by <see cref="SensitivityAdjustmentBase"/>) and ends with "XP0624 A".
    /// </summary>
    public abstract class SicsServiceSensitivityAdjustmentBase : ServiceSensitivityAdjustmentBase
    {
        private readonly ISicsClient _sicsClient;

        protected SicsServiceSensitivityAdjustmentBase(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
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
                var command = new ListReadCommand(_sicsClient, OnNewResponse, "XP0624") { TimeoutMs = 180000 };
                AddArguments(command);
                await command.ExecuteAsync(cancellationToken, true);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException)
            {
                TypeOfError = EErrorType.AdjustmentError;
                Result = ExecutorResult.Failed;
            }
        }

        /// <summary>
        /// Adds the arguments of XP0624; none by default (the built-in weights).
        /// </summary>
        protected virtual void AddArguments(SicsCommand command)
        {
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
