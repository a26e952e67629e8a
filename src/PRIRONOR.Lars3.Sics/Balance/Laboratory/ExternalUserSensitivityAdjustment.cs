using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The sensitivity adjustment of the laboratory balance with the external weight set in M19,
    /// in user mode: C1. The balance asks for the weight to load ("C1 B value unit") and for the
    /// pan to be emptied ("C1 B 0 unit"), and ends with "C1 A".
    /// </summary>
    public class ExternalUserSensitivityAdjustment : UserSensitivityAdjustmentBase, IExtUserSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;

        public ExternalUserSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// No result is read back from this adjustment.
        /// </summary>
        public override bool HasResult => false;

        /// <summary>
        /// A refused adjustment gives Failed with AdjustmentError; a broken connection or a cancel
        /// is passed on.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            TypeOfError = EErrorType.NoError;
            try
            {
                await new ListReadCommand(_sicsClient, OnNewResponse, "C1") { TimeoutMs = 180000 }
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
        /// A weight to load lets the adjustment continue; zero waits for the empty pan.
        /// </summary>
        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            if (data.Count == 1)
            {
                return;
            }

            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            var weight = Weight.FromString(data[1], UnitMethods.ToUnit(data[2]), CultureInfo.InvariantCulture);
            State = weight.Gram == decimal.Zero ? SensitivityAdjustmentState.WaitingForConfirmation : SensitivityAdjustmentState.ContinueTest;
        }

        /// <summary>
        /// The adjustment weight of M19 ("M19 A value unit"), or null when the balance has none.
        /// </summary>
        public async Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await new SingleReadCommand<Weight>(_sicsClient, data =>
                    {
                        if (data.Count != 3)
                        {
                            throw new ResponseParsingException();
                        }

                        return Weight.FromString(data[1], UnitMethods.ToUnit(data[2]), CultureInfo.InvariantCulture);
                    }, "M19")
                    .ExecuteAsync(cancellationToken, true);
            }
            catch (ResponseParsingException)
            {
                return null;
            }
            catch (CommandFailedException)
            {
                return null;
            }
        }
    }
}
