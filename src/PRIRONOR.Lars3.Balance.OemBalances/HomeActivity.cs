namespace PRIRONOR.Lars3.Balance.OemBalances
{
    /// <summary>
    /// The home activity of the OEM balances: that of every balance over the OEM balance state;
    /// the families add what they read before it updates.
    /// </summary>
    public class HomeActivity : Home.HomeActivity
    {
        public HomeActivity(ICore core, OemBalanceState balanceState)
            : base(core, balanceState)
        {
            Core = core;
        }

        protected ICore Core { get; }
    }
}
