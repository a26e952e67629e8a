/*
 * Supplies the final step of the type data load inherited from TypeDataBaseLoader by sending one
 * status command to the balance.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.TypeData;
using PRIRONOR.Lars3.Connector;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Balance
{
    public class TypeDataLoader : TypeDataBaseLoader, ITypeDataLoader
    {
        public TypeDataLoader(ISicsClient sicsClient, ITypeDataStore typeDataStore) : base(sicsClient, typeDataStore)
        {
        }

        protected override async Task LoadEndSteps(CancellationToken cancellationToken)
        {
            try
            {
                var cmd = new StatusCommand(SicsClient, "XA0002", "I4");
                // Allows 20 seconds for the reply; a ConnectorException is swallowed so the load
                // still completes.
                cmd.TimeoutMs = 20000;
                await cmd.ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (ConnectorException)
            {
            }
        }
    }
}
