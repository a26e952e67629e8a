/*
 * Gives the DaVinci variant its own view model type that adds nothing, passing the activity, media
 * manager and event notifier straight to the base class.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;

namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    public class DaVinciBalanceSettingsReportActivityViewModel : BalanceSettingsReportActivityViewModel
    {
        public DaVinciBalanceSettingsReportActivityViewModel(SettingsReportActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier) : 
            base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
