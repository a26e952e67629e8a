/*
 * Describes the draft shield of these balances as two side doors whose opening width is given in
 * percent. The width is read and written through the M37 command, with interlock enabled in both
 * directions.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class DraftShieldDoors : Sics.Balance.DraftShieldDoors, ISharedExtension
   {
      private readonly ISicsClient _sicsClient;

      public DraftShieldDoors(ISicsClient sicsClient)
         : base(sicsClient)
      {
         _sicsClient = sicsClient;
      }

      public override DraftShieldDoorArrangement DraftShieldDoorArrangement => DraftShieldDoorArrangement.TwoSideDoors;

      public override OpeningWidthOptions OpeningWidthOptions => OpeningWidthOptions.PercentageU;

      public override Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken)
      {
         // The device's integer reply is returned directly as the opening percent.
         var cmd = new SingleIntReadCommand(_sicsClient, "M37");
         return cmd.ExecuteAsync(cancellationToken, useInterlock: true);
      } 

      public override Task SetOpeningWidthPercent(int percent, CancellationToken cancellationToken)
      {
         var cmd = new StatusCommand(_sicsClient, "M37");
         // The percent is sent as given; no range check happens here.
         cmd.AddArgument(percent);
         return cmd.ExecuteAsync(cancellationToken, useInterlock: true);
      }
   }
}
