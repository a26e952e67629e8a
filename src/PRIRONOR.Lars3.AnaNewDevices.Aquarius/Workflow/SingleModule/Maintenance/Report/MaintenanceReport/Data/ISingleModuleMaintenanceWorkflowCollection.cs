using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    /// <summary>
    /// The workflows of the maintenance of a single module, in their order.
    /// </summary>
    public interface ISingleModuleMaintenanceWorkflowCollection : IMaintenanceWorkflowBaseCollection
    {
    }
}
