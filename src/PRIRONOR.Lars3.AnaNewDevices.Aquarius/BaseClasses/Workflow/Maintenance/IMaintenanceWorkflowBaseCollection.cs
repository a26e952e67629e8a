/*
 * Maintenance workflow collection that lists definable-module workflows, initializes
 * asynchronously from a MaintenanceResult, and can step back to the previous workflow as well as
 * forward.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    public interface IMaintenanceWorkflowBaseCollection : IAquariusBaseWorkflowCollection
    {
        List<IDefinableModulesWorkflow> MaintenanceWorkflows { get; }

        Task InitializeAsync(MaintenanceResult results);

        IAquariusBaseWorkflow GetPrevWorkflow(IAquariusBaseWorkflow currentWorkflow);
    }
}
