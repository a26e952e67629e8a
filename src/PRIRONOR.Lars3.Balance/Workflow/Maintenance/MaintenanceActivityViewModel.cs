using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;

namespace PRIRONOR.Lars3.Balance.Workflow.Maintenance
{
    /// <summary>
    /// View model of the balance maintenance dashboard.
    /// </summary>
    public class MaintenanceActivityViewModel : MaintenanceBaseActivityViewModel
    {
        public MaintenanceActivityViewModel(MaintenanceActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
