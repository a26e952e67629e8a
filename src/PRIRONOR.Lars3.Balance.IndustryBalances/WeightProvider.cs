/*
 * Weight provider that sends both GetCurrentWeight overloads through one SXI read, using
 * SicsCommand.DefaultTimeoutMs when no timeout is given. A ten-field reply carried by
 * CommandFailedException yields two samples. The current weight is returned, and the tare weight
 * is stored for GetCurrentTareWeight. The tare stays null until the first such reply and keeps its
 * last value when later reads throw or complete normally.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Balance.Weighing;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class WeightProvider
        : PRIRONOR.Lars3.Sics.Balance.WeightProvider, IIndustryBalancesWeightProvider
    {
        ISicsClient _sicsClient;
        IWeightSample _tareWeight = null;

        public WeightProvider(ISicsClient sicsClient)
            : base(sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken, int timeout)
        {
            return await GetCurrentSxiWeight(cancellationToken, timeout);
        }

        public override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await GetCurrentSxiWeight(cancellationToken, SicsCommand.DefaultTimeoutMs);
        }

        public IWeightSample GetCurrentTareWeight()
        {
            return _tareWeight;
        }

        /// <summary>
        /// Sends SXI with reply tag SX and the given timeout; the weights are read from the failure
        /// response, not from a normal return.
        /// </summary>
        private async Task<IWeightSample> GetCurrentSxiWeight(CancellationToken cancellationToken, int timeout)
        {
            try
            {
                await new SingleStringReadCommand(_sicsClient, "SXI", "SX") { TimeoutMs = timeout }.ExecuteAsync(cancellationToken, false);
            }
            catch (CommandFailedException e)
            {
                // Any count other than ten is rethrown unchanged, and the stored tare is left as
                // it was.
                if (e.Response.Data.Count != 10)
                {
                    throw;
                }

                // Fields 0, 8 and 9 form the tare sample. It is stored before the weight is
                // parsed, so a parse failure on the next line still leaves the new tare in place.
                _tareWeight = WeightParser.Parse(new Response("", new List<string> { e.Response.Data[0], e.Response.Data[8], e.Response.Data[9] }));

                // Fields 0, 5 and 6 form the returned weight sample.
                return WeightParser.Parse(new Response("", new List<string> { e.Response.Data[0], e.Response.Data[5], e.Response.Data[6] }));
            }

            // If SXI completes without throwing, the result is a sample with a null value,
            // LoadRange.Invalid and unit Gram.
            return new WeightSample(null, LoadRange.Invalid, false, Unit.Gram);
        }
    }
}
