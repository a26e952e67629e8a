/*
 * Loads type data for AX, MX and UMX balances through the shared base loader, replacing only its
 * end-step hook.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.TypeData;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
  /// <summary>
  /// This TypeData loader loads the data for AX, MX and UMX balances.
  /// </summary>
  public class TypeDataLoader : PRIRONOR.Lars3.Balance.BaseClasses.TypeData.TypeDataBaseLoader, PRIRONOR.Lars3.Balance.TypeData.ITypeDataLoader, ISharedExtension
  {
    public TypeDataLoader(ISicsClient sicsClient, ITypeDataStore typeDataStore) : base (sicsClient, typeDataStore)
    {
    }

    protected override async Task LoadEndSteps(CancellationToken cancellationToken)
    {
      try
      {
        // Sends XP0701 with argument I4 under a 20000 ms timeout; a ConnectorException is
        // swallowed so the load still finishes, while any other exception propagates.
        SicsCommand command = new StatusCommand(SicsClient, "XP0701", "I4");
        command.TimeoutMs = 20000;
        await command.ExecuteAsync(cancellationToken);
      }
      catch (ConnectorException)
      {
      }
    }
  }
}
