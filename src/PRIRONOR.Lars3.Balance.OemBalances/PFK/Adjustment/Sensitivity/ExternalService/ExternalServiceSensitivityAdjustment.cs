/*
 * Runs the PFK external service sensitivity adjustment as a step-controlled SICS command: XP0620
 * with argument 1 is sent first, then XP0624 with the reference weight. A reply starting with "C"
 * marks the adjustment as waiting for the user. Continue resumes the command and turns a failure
 * code into an error type and a Failed result, and Initialize clears the waiting flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustment : ExternalServiceSensitivityBaseAdjustment, IExternalServiceSensitivityAdjustmentWithStepControl
    {
        private AdjustmentWithStepControlCommand _command;
        private readonly ISicsClient _sicsClient;
        public bool IsWaitingToContinue { get; private set; }


        public ExternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            // The client is checked here because the base constructor receives only the balance
            // and the mode manager.
            if (sicsClient == null)
            {
                throw new ArgumentNullException("sicsClient");
            }

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// The external adjustment command XP0624 with the reference weight; it is kept because
        /// Continue resumes this same command.
        /// </summary>
        protected override SicsCommand GetSicsCommand(decimal weight)
        {
            _command = new AdjustmentWithStepControlCommand(_sicsClient, OnNewResponse, "XP0624");
            _command.AddArgument(weight);
            return _command;
        }

        protected override async Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            await new StatusCommand(_sicsClient, "XP0620").AddArgument(1).ExecuteAsync(cancellationToken);
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // Reads data[0], so a reply must have at least one field. The flag is set before the
            // base handling and is cleared only by Continue or Initialize.
            if (data[0] == "C")
            {
                IsWaitingToContinue = true;
            }

            base.OnNewResponse(data);
        }

        public async Task Continue()
        {
            try
            {
                // Cleared before resuming, so a failed resume leaves the flag false.
                IsWaitingToContinue = false;
                await _command.Continue();
            }
            catch (CommandFailedException commandFailedException)
            {
                // Failure codes "0" to "5" each set their own error type; for example, "3" gives
                // OperationFailed. Every handled case sets Result to Failed and swallows the
                // exception.
                switch (commandFailedException.Message)
                {
                    case "0":
                        TypeOfError = EErrorType.FileCreation;
                        Result = ExecutorResult.Failed;
                        break;
                    case "1":
                        TypeOfError = EErrorType.NoSignificantReading;
                        Result = ExecutorResult.Failed;
                        break;
                    case "2":
                        TypeOfError = EErrorType.UjmBadValue;
                        Result = ExecutorResult.Failed;
                        break;
                    case "3":
                        TypeOfError = EErrorType.OperationFailed;
                        Result = ExecutorResult.Failed;
                        break;
                    case "4":
                        TypeOfError = EErrorType.OperationDelay;
                        Result = ExecutorResult.Failed;
                        break;
                    case "5":
                        TypeOfError = EErrorType.UserSoftwareError;
                        Result = ExecutorResult.Failed;
                        break;
                    default:
                        // A message starting "Command failed with status I" gives
                        // BadOperatorSequence; any other unknown message throws
                        // ArgumentOutOfRangeException to the caller of Continue.
                        if (commandFailedException.Message.StartsWith("Command failed with status I"))
                        {
                            TypeOfError = EErrorType.BadOperatorSequence;
                            Result = ExecutorResult.Failed;
                            break;
                        }

                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Resets only the waiting flag; the stored command, the error type and the result are left
        /// as they are.
        /// </summary>
        public void Initialize()
        {
            IsWaitingToContinue = false;
        }
    }
}
