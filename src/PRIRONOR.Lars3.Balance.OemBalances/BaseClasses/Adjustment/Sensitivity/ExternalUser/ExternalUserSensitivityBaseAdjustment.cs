/*
 * Runs an external user sensitivity adjustment over a SICS client and reads back the adjustment
 * weight. Execute sets the adjustment mode state, runs the derived preparation, then sends the
 * command from GetSicsCommand. A status-I or "0" failure is mapped to InvalidSicsCommand.
 * OnNewResponse turns single-field progress replies into result states, and
 * GetAdjustmentWeightAsync reads the weight with an M19 query, returning null on any error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    public abstract class ExternalUserSensitivityBaseAdjustment : UserSensitivityAdjustmentBase, IOemExtUserSensitivityBaseAdjustment
    {
        /// <summary>
        /// Client used only for the M19 query; the adjustment command itself comes from
        /// GetSicsCommand.
        /// </summary>
        private readonly ISicsClient _sicsClient;

        public ExternalUserSensitivityBaseAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            _sicsClient = sicsClient;
        }

        protected abstract SicsCommand GetSicsCommand();

        protected virtual Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Result starts as NotAvailable and becomes Passed only when the command completes.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken)
        {
            try
            {
                Result = ExecutorResult.NotAvailable;
                State = SensitivityAdjustmentState.SensitivityAdjustmentMode;
                await PerformAdditionalTasksBeforeStartingAdjustment(cancellationToken);
                await GetSicsCommand().ExecuteAsync(cancellationToken, true, false);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException e)
            {
                // A first data field of "I" or a failure message of "0" both mean an invalid
                // command and a failed result.
                if (e.Response.Data[0] == "I" || e.Message == "0")
                {
                    TypeOfError = EErrorType.InvalidSicsCommand;
                    Result = ExecutorResult.Failed;
                    return;
                }

                // Every other command failure leaves Result as NotAvailable and throws
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // Every reply must have exactly one field.
            if(data.Count != 1)
            {
                throw new ResponseParsingException();
            }

            // "B" and "A" replies leave the state unchanged.
            if(data[0] == "B" || data[0] == "A")
            {
                return;
            }

            // Any other field is read as a weight in the invariant culture; for example "0.000"
            // gives the zero-result state, and "1.234" gives the normal result state.
            var weight = Weight.FromString(data[0], CultureInfo.InvariantCulture);
            State = weight.Gram == decimal.Zero
                ? SensitivityAdjustmentState.ZeroUserSensitivityAdjustmentResult
                : SensitivityAdjustmentState.UserSensitivityAdjustmentResult;
        }

        /// <summary>
        /// Always false: the outcome is reported through State and Result, not through the base
        /// result.
        /// </summary>
        public override bool HasResult => false;

        /// <summary>
        /// Sends M19 and expects three reply fields, the second a number and the third a unit. Any
        /// exception, cancellation included, makes the method return null.
        /// </summary>
        public async Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken)
        {
            try
            {
                var command = new SingleReadCommand<Weight>(_sicsClient,
                    data =>
                    {
                        if (data.Count != 3)
                        {
                            throw new ResponseParsingException();
                        }

                        // NumberStyles.Any with the invariant culture accepts a sign, thousands
                        // separators and '.' as the decimal point.
                        return new Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture), UnitMethods.ToUnit(data[2]));
                    },
                    "M19");

                return await command.ExecuteAsync(cancellationToken, true);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
