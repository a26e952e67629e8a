using System;
using PRIRONOR.Lars3.Balance.Workflow.AsFoundTest;
using PRIRONOR.Lars3.Balance.Workflow.AsLeftTest;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// The balance maintenance with its dashboard: cleaning and inspection, as-found tests, as-left
    /// tests, service data and final steps.
    /// </summary>
    public class MaintenanceExecutable : MaintenanceBaseExecutable
    {
        public MaintenanceExecutable(IRecordService recordService, IActivityFactory activityFactory,
            ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow, IAsFoundTestWorkflow asFoundTestWorkflow,
            IAsLeftTestWorkflow asLeftTestWorkflow, IServiceDataWorkflow serviceDataWorkflow, ICore core,
            IDsmService dsmService, IMediaManager mediaManager, IBalance balance, bool hasCreateRecordActivity = false)
            : base(recordService, activityFactory, cleaningAndInspectionWorkflow, asFoundTestWorkflow, asLeftTestWorkflow, serviceDataWorkflow, hasCreateRecordActivity)
        {
            if (balance == null) throw new ArgumentNullException(nameof(balance));

            DashBoard = new MaintenanceActivity(this, core, dsmService, mediaManager, balance);
        }
    }
}
