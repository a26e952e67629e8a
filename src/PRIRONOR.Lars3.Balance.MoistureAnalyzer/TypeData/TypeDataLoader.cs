/*
 * Finishes type-data loading by sending the SICS status command "XA0002" with argument "I4" and
 * waiting up to 40 seconds for it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.TypeData
{
    public class TypeDataLoader : TypeDataBaseLoader
    {
        public TypeDataLoader(ISicsClient sicsClient, ITypeDataStore typeDataStore)
            : base(sicsClient, typeDataStore)
        {
        }

        protected override async Task LoadEndSteps(CancellationToken cancellationToken)
        {
            try
            {
                SicsCommand sicsCommand = new StatusCommand(SicsClient, "XA0002", "I4")
                {
                    TimeoutMs = 40000
                };

                // A ConnectorException from this step is caught and dropped, so it does not fail
                // the load.
                await sicsCommand.ExecuteAsync(cancellationToken, true, false);
            }
            catch (ConnectorException)
            {
            }
        }

    }
}
