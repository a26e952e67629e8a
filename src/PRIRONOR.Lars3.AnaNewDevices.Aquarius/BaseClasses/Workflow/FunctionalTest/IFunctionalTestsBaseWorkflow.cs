/*
 * An Aquarius workflow whose chapters can be rebuilt asynchronously from the defined modules, with
 * cancellation.
 */
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest
{
    public interface IFunctionalTestsBaseWorkflow : IAquariusBaseWorkflow
    {
        Task RefreshChaptersFromDefinedModules(System.Threading.CancellationToken cancellationToken);
    }
}
