using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// Dashboard of the mass comparator maintenance.
    /// </summary>
    public class McMaintenanceActivity : MaintenanceBaseActivity
    {
        public McMaintenanceActivity(MaintenanceBaseExecutable workflow, ICore core, IDsmService dsmService)
            : base(workflow, core, dsmService)
        {
        }
    }
}
