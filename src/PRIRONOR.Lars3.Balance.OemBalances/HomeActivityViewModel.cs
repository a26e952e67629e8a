namespace PRIRONOR.Lars3.Balance.OemBalances
{
    /// <summary>
    /// The home screen of the OEM balances: that of every balance.
    /// </summary>
    public class HomeActivityViewModel : Home.HomeActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core)
            : base(activity, core)
        {
        }
    }
}
