/*
 * Declares a factory contract that merges several chapter-factory interfaces and adds one
 * asynchronous method returning a workflow Chapter.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public interface ISetResetCountersTestChapterFactory : IAquariusBaseTestChapterFactory, ICertificateTestChapterFactory, IWorkflowTestChapterBaseFactory, IUniqueExtension
    {
        /// <summary>
        /// The returned task yields the Chapter; the token lets callers cancel creation before it
        /// completes.
        /// </summary>
        Task<PRIRONOR.Lars3.Workflow.Chapter> CreateTestChapterFromDefinedModules(System.Threading.CancellationToken cancellationToken);
    }
}
