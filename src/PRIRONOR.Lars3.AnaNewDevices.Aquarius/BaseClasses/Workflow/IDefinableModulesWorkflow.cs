/*
 * A workflow whose chapters are refreshed asynchronously from the defined modules and can be
 * cancelled by a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    public interface IDefinableModulesWorkflow : IAquariusBaseWorkflow
    {
        Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken);
    }
}
