/*
 * Reads the current weight from the balance over the SICS client by sending an "SI" command, in
 * place of the inherited provider's reading.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.OemBalances.SPC
{
    public class WeightProvider : Sics.Balance.WeightProvider
    {
        private ISicsClient _sicsClient;

        public WeightProvider(ISicsClient sicsClient) : base(sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public override Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            // A new command is built on every call from the client kept at construction, with "S"
            // and "I4" as its extra argument; the 500 ms timeout bounds each read.
            var command = new WeightCommand(_sicsClient, "SI", new[] {"S", "I4"})
            {
                TimeoutMs = 500
            };

            return command.ReadWeight(cancellationToken);
        }
    }
}
