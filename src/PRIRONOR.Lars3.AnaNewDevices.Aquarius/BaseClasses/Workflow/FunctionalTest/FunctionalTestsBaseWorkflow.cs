using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest
{
    /// <summary>
    /// The functional tests of a report: a test chapter (rebuilt from the defined modules once they
    /// are defined), the service data chapter and the report creation chapter.
    /// </summary>
    public abstract class FunctionalTestsBaseWorkflow : AquariusBaseWorkflow, IFunctionalTestsBaseWorkflow
    {
        private readonly IFunctionalTestsBaseTestChapterFactory _testChapterFactory;

        protected FunctionalTestsBaseWorkflow(IFunctionalTestsBaseTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        public override string Name => Properties.AquariusText.FunctionalTestsTitle;

        protected override List<Chapter> CreateChapters()
        {
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(TestChapterType.Full),
                _testChapterFactory.CreateServiceDataChapter(),
                _testChapterFactory.CreateCreateReportChapter()
            };
        }

        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(finishedResults),
                _testChapterFactory.CreateServiceDataChapter(),
                _testChapterFactory.CreateCreateReportChapter(finishedResults)
            };
        }

        /// <summary>
        /// Replaces the (still inactive) test chapter by the one of the defined modules.
        /// </summary>
        public virtual async Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken)
        {
            var chapter = await _testChapterFactory.CreateTestChapterFromDefinedModules(cancellationToken);
            for (var index = 0; index < InactiveChapters.Count; index++)
            {
                if (InactiveChapters[index].Name == chapter.Name)
                {
                    foreach (var item in InactiveChapters[index].Items)
                    {
                        item.Completed -= TestCompleted;
                    }
                    InactiveChapters[index] = chapter;
                    foreach (var item in chapter.Items)
                    {
                        item.Completed += TestCompleted;
                    }
                    return;
                }
            }
        }
    }
}
