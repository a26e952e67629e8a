/*
 * Extends the shared balance home activity so the more specific balance state given to the base
 * stays reachable through its own typed property.
 */
using PRIRONOR.Lars3.Balance.Home;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LE
{
    public class HomeActivity : PRIRONOR.Lars3.Balance.Home.HomeActivity
    {
        public MarcoPoloBalanceState MarcoPoloBalanceState { get; }
        
        public HomeActivity(ICore core, MarcoPoloBalanceState balanceState) : base(core, balanceState)
        {
            MarcoPoloBalanceState = balanceState;
        }
    }
}
