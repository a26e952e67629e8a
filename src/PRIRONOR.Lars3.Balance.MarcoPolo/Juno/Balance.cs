/*
 * Extends the base MarcoPolo balance with one extra query that reads the factory language setting
 * as a single integer through the inherited SICS client.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using System.Threading;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    public class Balance : PRIRONOR.Lars3.Balance.MarcoPolo.Balance, IBalance
    {

        public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
        }

        public async Task<int> GetFactoryLanguageSettingAsync(CancellationToken cancellationToken)
        {
            // Builds a new read command on each call and passes the cancellation token through to
            // its execution.
            return await new SingleIntReadCommand(this.SicsClient, "XU1000").ExecuteAsync(cancellationToken);
        }

    }
}
