/*
 * HE home activity that passes core and an HEBalanceState to the shared home activity.
 */
namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.HomeActivity
{
    public class HomeActivity : MoistureAnalyzer.HomeActivity
    {
        public HomeActivity(ICore core, HEBalanceState balanceState)
            : base(core, balanceState)
        {
        }
    }
}
