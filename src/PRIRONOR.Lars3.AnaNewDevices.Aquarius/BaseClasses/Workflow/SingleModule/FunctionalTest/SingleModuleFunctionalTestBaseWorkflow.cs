using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest
{
    /// <summary>
    /// A single-module workflow (a test or calibration of one module): one chapter, built by its
    /// test chapter factory (typically selecting the module, then the test or calibration itself).
    /// </summary>
    public abstract class SingleModuleFunctionalTestBaseWorkflow : AquariusBaseWorkflow
    {
        private readonly IAquariusBaseTestChapterFactory _testChapterFactory;

        protected SingleModuleFunctionalTestBaseWorkflow(IAquariusBaseTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        protected override List<Chapter> CreateChapters()
        {
            return new List<Chapter> { _testChapterFactory.CreateTestChapter(TestChapterType.Full) };
        }

        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new List<Chapter> { _testChapterFactory.CreateTestChapter(finishedResults) };
        }
    }
}
