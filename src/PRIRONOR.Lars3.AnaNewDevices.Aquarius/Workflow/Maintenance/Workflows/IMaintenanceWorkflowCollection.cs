using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The workflows of the maintenance of a titrator, in their order.
    /// </summary>
    public interface IMaintenanceWorkflowCollection : IMaintenanceWorkflowBaseCollection
    {
    }
}
