/*
 * Type data loader that keeps the base loading and adds one final step: a SICS status command sent
 * with a 20-second timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.TypeData;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
  public class TypeDataLoader : TypeDataBaseLoader, ITypeDataLoader, ISharedExtension
  {
    public TypeDataLoader(ISicsClient sicsClient, ITypeDataStore typeDataStore) : base(sicsClient, typeDataStore)
    {
    }

    protected override async Task LoadEndSteps(CancellationToken cancellationToken)
    {
      try
      {
        SicsCommand command = new StatusCommand(SicsClient, "XA0002", "I4");
        command.TimeoutMs = 20000;
        // Connector failures of this step are ignored so that loading still completes; other
        // exceptions pass to the caller.
        await command.ExecuteAsync(cancellationToken);
      }
      catch (ConnectorException)
      {
      }
    }

  }
}
