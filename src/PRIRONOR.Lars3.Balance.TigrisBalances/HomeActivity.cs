/*
 * Home activity for these balances with an empty name. It also keeps the balance state typed as
 * TigrisBalanceState so the view model can read fields specific to it.
 */
using PRIRONOR.Lars3.Balance.Home;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class HomeActivity : Home.HomeActivity
   {
      public override string Name { get { return ""; } }

      public TigrisBalanceState TigrisBalanceState { get; protected set; }

      public HomeActivity(ICore core, TigrisBalanceState balanceState)
         : base(core, balanceState)
      {
         TigrisBalanceState = balanceState;
      }
   }
}
