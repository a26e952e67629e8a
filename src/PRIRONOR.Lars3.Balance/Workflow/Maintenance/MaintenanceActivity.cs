using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3.Balance.Workflow.Maintenance
{
    /// <summary>
    /// Dashboard of the balance maintenance; its view model links the cleaning and maintenance
    /// documents of the balance.
    /// </summary>
    public class MaintenanceActivity : MaintenanceBaseActivity
    {
        public MaintenanceActivity(MaintenanceBaseExecutable workflow, ICore core, IDsmService dsmService, IMediaManager mediaManager, IBalance balance)
            : base(workflow, core, dsmService)
        {
            MediaManager = mediaManager;
            Balance = balance;
        }

        public IMediaManager MediaManager { get; }

        public IBalance Balance { get; }
    }
}
