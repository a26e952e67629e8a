/*
 * Extends the home activity so that cancelling first records whether the moisture analyzer is
 * leaving service mode, before the base cancellation runs. The flag becomes true only when the
 * mode is Service and a switch is in progress, and false otherwise.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Home;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class HomeActivity : PRIRONOR.Lars3.Balance.Home.HomeActivity
    {
        public MoistureAnalyzerBalanceState MoistureAnalyzerBalanceState { get; }

        public HomeActivity(ICore core, MoistureAnalyzerBalanceState balanceState)
            : base(core, balanceState)
        {
            MoistureAnalyzerBalanceState = balanceState;
        }

        protected override Task OnCancelAsync()
        {
            MoistureAnalyzerBalanceState.IsExitingServiceMode = MoistureAnalyzerBalanceState.BalanceMode == BalanceMode.Service && MoistureAnalyzerBalanceState.IsModeSwitching;
            return base.OnCancelAsync();
        }
    }
}
