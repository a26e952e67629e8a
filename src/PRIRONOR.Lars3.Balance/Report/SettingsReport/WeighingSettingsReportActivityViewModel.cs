/*
 * A concrete view model that passes the activity, media manager and event notifier to its base
 * view model unchanged.
 */
namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    public class WeighingSettingsReportActivityViewModel : WeighingSettingsReportBaseActivityViewModel
    {
        #region Constructors

        public WeighingSettingsReportActivityViewModel(WeighingSettingsReportActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }

        #endregion Constructors
    }
}
