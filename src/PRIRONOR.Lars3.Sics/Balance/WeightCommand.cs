/*
 * Wraps a SICS weight request: executing the command lets the base class send the request and pass
 * each response to OnNewResponse, which parses it into a weight sample kept for the read methods.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Balance
{
    // Returns the current weight value of the balance.
    public class WeightCommand : SicsCommand
    {
        private IWeightSample _result;

        /// <summary>
        /// By default the request code SIU is sent and both S and SIU are accepted as response
        /// codes.
        /// </summary>
        public WeightCommand(ISicsClient sicsProcessor) : this(sicsProcessor, "SIU", new [] { "S", "SIU" })
        {
        }

        public WeightCommand(ISicsClient sicsProcessor, string requestCode = "SIU", IEnumerable<string>responseCodes = null) : base(sicsProcessor, requestCode, responseCodes)
        {
        }

        public WeightCommand(ISicsClient sicsProcessor, string requestCode = "SIU", string responseCode = null) : base(sicsProcessor, requestCode, new [] { responseCode })
        {
        }

        public async Task<IWeightSample> ReadWeight(CancellationToken cancellationToken)
        {
            await base.ExecuteAsync(cancellationToken).ConfigureAwait(false);
            return _result;
        }

        public async Task<IWeightSample> ReadSxWeight(CancellationToken cancellationToken)
        {
            await base.ExecuteAsync(cancellationToken).ConfigureAwait(false);
            return _result;
        }

        /// <summary>
        /// Returning Complete after parsing ends the command, so one sample is returned per
        /// execution.
        /// </summary>
        protected override State OnNewResponse(Response response)
        {
            _result = WeightParser.Parse(response);
            return State.Complete;
        }
    }
}
