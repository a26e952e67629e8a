/*
 * As-left factory whose CreateTestChapterFromDefinedModules has the same signature as the
 * inherited one, so it hides that declaration, and a single public method implements both.
 */
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public interface IFunctionalTestsAsLeftTestChapterFactory : IDefinableModulesTestChapterFactory
    {
        Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken);
    }
}
