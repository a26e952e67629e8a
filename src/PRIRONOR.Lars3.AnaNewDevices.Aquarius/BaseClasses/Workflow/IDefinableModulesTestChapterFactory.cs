/*
 * Chapter factory that builds a test chapter from the defined modules asynchronously, with
 * cancellation through a token.
 */
using System.Threading.Tasks;

using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    public interface IDefinableModulesTestChapterFactory : IAquariusBaseTestChapterFactory
    {
        Task<Chapter> CreateTestChapterFromDefinedModules(System.Threading.CancellationToken cancellationToken);
    }
}
