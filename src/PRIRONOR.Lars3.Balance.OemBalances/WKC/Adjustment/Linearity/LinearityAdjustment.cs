/*
 * Runs a linearity adjustment over SICS. It maps the requested method to a numeric code, ensures
 * external-user mode, zeroes the balance, sends "XP0620" with 0, then reads the list response of
 * "XP0632" with the method code and the reference weight in grams. State reports progress, and
 * ExecutorResult holds the outcome for the caller after Execute returns or throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.WKC.Adjustment.Linearity
{
    public class LinearityAdjustment : LinearityBaseAdjustment
        , PRIRONOR.Lars3.Balance.OemBalances.Adjustment.Linearity.ILinearityAdjustment
    {
        /// <summary>
        /// Must be set before Execute, because its gram value is sent as the second argument of
        /// XP0632.
        /// </summary>
        public Weight ReferenceWeight { get; set; }

        public LinearityAdjustment(ISicsClient sicsClient, IBalance balance) : base(sicsClient, balance)
        {
        }

        public override async Task Execute(LinearityMethod linearityMethod, CancellationToken cancellationToken)
        {
            // Results are reset first so that a previous run's values don't remain if this run
            // fails early.
            TestWeight = Weight.Zero;
            ExecutorResult = ExecutorResult.Nothing;

            int method;

            // Semi maps to 2 and Full to 5; any other value throws before anything is sent to the
            // balance.
            switch (linearityMethod)
            {
                case LinearityMethod.Semi:
                    method = 2;

                    break;

                case LinearityMethod.Full:
                    method = 5;

                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(linearityMethod), linearityMethod, null);
            }

            try
            {
                // The mode switch is sent, and its state shown, only when the balance is not
                // already in external-user mode.
                if (await Balance.GetBalanceModeAsync(cancellationToken) != BalanceMode.ExternalUser)
                {
                    State = LinearityState.Switchin_to_External;
                    await Balance.SetBalanceModeAsync(BalanceMode.ExternalUser, cancellationToken);
                }

                State = LinearityState.Select_Zero;
                await Balance.SetBalanceToZeroAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                // Connection errors propagate with ExecutorResult left at Nothing, while timeouts
                // and other errors set a result before rethrowing.
                throw;
            }
            catch (TimeoutException)
            {
                ExecutorResult = ExecutorResult.Command_Failed;

                throw;
            }
            catch (Exception)
            {
                ExecutorResult = ExecutorResult.Unknown;

                throw;
            }

            try
            {
                State = LinearityState.Execute;

                await new StatusCommand(SicsClient, "XP0620")
                    .AddArgument(0)
                    .ExecuteAsync(cancellationToken);

                // OnNewResponse receives each list line; the 200000 ms timeout lets the adjustment
                // run for up to 200 seconds.
                await new ListReadCommand(SicsClient, OnNewResponse, "XP0632")
                {
                    TimeoutMs = 200000
                }.AddArgument(method)
                    .AddArgument(ReferenceWeight.Gram)
                    .ExecuteAsync(cancellationToken);

                ExecutorResult = ExecutorResult.Successful;
            }
            catch (CommandFailedException ex)
            {
                // A failure reply of exactly two fields "E","0" sets Command_Failed and "E","1"
                // sets Unknown, and both return normally. Any other failure reply sets
                // Internal_Error and rethrows. Other exceptions in this block propagate with
                // ExecutorResult still Nothing.
                if (ex.Response.Data.Count == 2 && ex.Response.Data[0] == "E" && ex.Response.Data[1] == "0")
                {
                    ExecutorResult = ExecutorResult.Command_Failed;
                }
                else if (ex.Response.Data.Count == 2 && ex.Response.Data[0] == "E" && ex.Response.Data[1] == "1")
                {
                    ExecutorResult = ExecutorResult.Unknown;
                }
                else
                {
                    ExecutorResult = ExecutorResult.Internal_Error;

                    throw;
                }
            }
        }
    }
}
