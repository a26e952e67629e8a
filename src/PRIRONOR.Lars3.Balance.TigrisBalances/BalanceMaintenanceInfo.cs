/*
 * Specializes the maintenance info so the service provider address is always an empty array,
 * returned as an already completed task without any device command.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class BalanceMaintenanceInfo : Sics.Balance.BalanceMaintenanceInfo
   {
      public BalanceMaintenanceInfo(ISicsClient sicsClient)
         : base(sicsClient)
      {
      }

      public override Task<string[]> GetServiceProviderAddress(CancellationToken cancellationToken)
      {
         return Task.FromResult(new string[0]);
      }
   }
}
