/*
 * Runs an external service sensitivity adjustment as a single instrument command and turns its
 * outcome into Result and TypeOfError. Execute clears the previous outcome, lets a derived class
 * prepare, then sends the command that GetSicsCommand builds from the reference weight. Success
 * sets Passed. An "I" reply to XP0624 and the numeric failure codes are mapped to error types, and
 * any other failure becomes an ArgumentOutOfRangeException. OnNewResponse filters the intermediate
 * replies before the base class sees them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
    public abstract class ExternalServiceSensitivityBaseAdjustment : ServiceSensitivityAdjustmentBase, IOemExternalServiceSensitivityAdjustment
    {
        /// <summary>
        /// Unit in which the reference weight is written before it is sent.
        /// </summary>
        public Unit DefinitionUnit { get; set; }

        public ExternalServiceSensitivityBaseAdjustment(IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
        }

        /// <summary>
        /// One-field replies are dropped here, six-field replies go to the base handler, and any
        /// other count is a parsing error.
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

        protected abstract SicsCommand GetSicsCommand(decimal weight);

        protected virtual Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Every run starts from NotAvailable, with no result text and no error, so a failure that
        /// is not mapped leaves those values.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            ResultString = string.Empty;
            TypeOfError = EErrorType.None;

            try
            {
                // The derived class's preparation runs first; an exception from it goes through
                // the same failure handling as the command.
                await PerformAdditionalTasksBeforeStartingAdjustment(cancellationToken);

                decimal parsedWeightContent;
                // The reference weight is written in DefinitionUnit and read back as a decimal
                // with the current culture. If that text does not parse, the gram value is sent
                // instead.
                var hasParsedWeightContent = decimal.TryParse(ReferenceWeight.ToString(DefinitionUnit, true),
                    out parsedWeightContent);
                // If this call returns, the command succeeded and the result is Passed.
                await GetSicsCommand(hasParsedWeightContent ? parsedWeightContent : ReferenceWeight.Gram).ExecuteAsync(cancellationToken, true, false);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException e)
            {
                // Only an "I" status reply to this code sets the error type. Result stays NotAvailable.
                if (e.Response.ResponseCode == "XP0624" && e.Response.Data.Count == 1 && e.Response.Data[0] == "I")
                {
                    TypeOfError = EErrorType.InvalidSicsCommand;
                    return;
                }

                // The digit codes from the instrument each map to an error type and a failed
                // result.
                switch (e.Message)
                {
                    case "0":
                        TypeOfError = EErrorType.WeightDeltaTooHigh;
                        Result = ExecutorResult.Failed;
                        return;
                    case "1":
                        TypeOfError = EErrorType.WeightDeltaTooLow;
                        Result = ExecutorResult.Failed;
                        return;
                    case "2":
                        TypeOfError = EErrorType.WeightNotStable;
                        Result = ExecutorResult.Failed;
                        return;
                    case "3":
                        TypeOfError = EErrorType.WeightBelowMinCapacity;
                        Result = ExecutorResult.Failed;
                        return;
                    case "4":
                        TypeOfError = EErrorType.WeightAboveMaxCapacity;
                        Result = ExecutorResult.Failed;
                        return;
                    case "5":
                        TypeOfError = EErrorType.WeightMismatchAuto;
                        Result = ExecutorResult.Failed;
                        return;
                    default:
                        // A status-I failure message with any other code also counts as an invalid
                        // command, but here the result is Failed.
                        if (e.Message.StartsWith("Command failed with status I"))
                        {
                            TypeOfError = EErrorType.InvalidSicsCommand;
                            Result = ExecutorResult.Failed;
                            return;
                        }
                        break;
                }

                // Any other failure message leaves the earlier outcome and escapes as
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException();
            }
        }
    }
}
