namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    /// <summary>
    /// Home screen of the MarcoPolo balances (base of the Juno home and of the LA/LAintCal views):
    /// the balance home over the MarcoPolo balance state, which its view models read.
    /// </summary>
    public class HomeActivity : PRIRONOR.Lars3.Balance.Home.HomeActivity
    {
        public MarcoPoloBalanceState MarcoPoloBalanceState { get; }

        public HomeActivity(ICore core, MarcoPoloBalanceState balanceState) : base(core, balanceState)
        {
            MarcoPoloBalanceState = balanceState;
        }
    }
}
