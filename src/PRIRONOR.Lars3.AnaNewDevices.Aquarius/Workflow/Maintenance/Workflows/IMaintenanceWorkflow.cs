/*
 * A maintenance workflow refreshed asynchronously from the defined modules; it declares the same
 * method as IDefinableModulesWorkflow without deriving from it.
 */
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public interface IMaintenanceWorkflow : IAquariusBaseWorkflow
    {
        Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken);
    }
}
