namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// View model of the mass comparator maintenance dashboard.
    /// </summary>
    public class McMaintenanceActivityViewModel : MaintenanceBaseActivityViewModel
    {
        public McMaintenanceActivityViewModel(McMaintenanceActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
