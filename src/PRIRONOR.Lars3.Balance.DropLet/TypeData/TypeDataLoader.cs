/*
 * Type data loader for DropLet balances that ends loading by sending one status command. Any
 * exception from that command is swallowed, so loading finishes without an error even if the
 * command fails.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.DropLet.TypeData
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
        await new StatusCommand(SicsClient, "XP0400").ExecuteAsync(cancellationToken);
      }
      catch { }
    }

  }
}
