/*
 * Performs the internal-weight user sensitivity adjustment as a single status command sent through
 * the ISicsClient. Execute sets State to AdjustmentProceeding, waits up to 600000 ms (ten minutes)
 * for the "C3" command, and records Passed on success. A CommandFailedException whose first
 * response data field is "I" returns normally with both Result and TypeOfError set to Failed. Any
 * other command failure is turned into an ArgumentOutOfRangeException. HasResult and
 * ShowMeasurements always return false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity
{
    public class InternalUserSensitivityAdjustment : UserSensitivityAdjustmentBase, IIntUserSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;

        public InternalUserSensitivityAdjustment(
            ISicsClient sicsClient,
            IBalance balance,
            IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            _sicsClient = sicsClient;
        }

        public override async Task Execute(CancellationToken cancellationToken)
        {
            try
            {
                // Any exception that is not handled below leaves the result at NotAvailable.
                Result = ExecutorResult.NotAvailable;
                State = SensitivityAdjustmentState.AdjustmentProceeding;
                var cmd = new StatusCommand(_sicsClient, "C3")
                {
                    TimeoutMs = 600000
                };
                await cmd.ExecuteAsync(cancellationToken, true, false);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException ex)
            {
                if (ex.Response.Data[0] == "I")
                {
                    TypeOfError = EErrorType.Failed;
                    Result = ExecutorResult.Failed;
                    return;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        public override bool HasResult
        {
            get { return false; }
        }

        public override bool ShowMeasurements { get { return false; } }

    }
}
