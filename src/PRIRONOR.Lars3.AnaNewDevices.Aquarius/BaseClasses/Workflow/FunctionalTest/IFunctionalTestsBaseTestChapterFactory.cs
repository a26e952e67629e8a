/*
 * Chapter factory for functional tests: it builds service data chapters, report creation chapters
 * and an asynchronously built test chapter from the defined modules.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest
{
    public interface IFunctionalTestsBaseTestChapterFactory : IAquariusBaseTestChapterFactory
    {
        Chapter CreateServiceDataChapter();

        Chapter CreateCreateReportChapter();
        /// <summary>
        /// This report overload takes finished executor results keyed by object.
        /// </summary>
        Chapter CreateCreateReportChapter(Dictionary<object, ExecutorResult> finishedResults);
        Task<Chapter> CreateTestChapterFromDefinedModules(System.Threading.CancellationToken cancellationToken);
    }
}
