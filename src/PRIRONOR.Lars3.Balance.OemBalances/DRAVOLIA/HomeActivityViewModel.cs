/*
 * Home view model for DRAVOLIA that only passes its activity and core to its base.
 */
namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    public class HomeActivityViewModel : OemBalances.HomeActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core) : base(activity, core)
        {
        }
    }
}
