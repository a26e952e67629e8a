/*
 * Chapter factory for as-found functional tests that builds a test chapter asynchronously from the
 * defined modules; it derives from IAquariusBaseTestChapterFactory directly, so it cannot be used
 * where IDefinableModulesTestChapterFactory is expected.
 */
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public interface IFunctionalTestsAsFoundTestChapterFactory : IAquariusBaseTestChapterFactory
    {
        Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken);
    }
}
