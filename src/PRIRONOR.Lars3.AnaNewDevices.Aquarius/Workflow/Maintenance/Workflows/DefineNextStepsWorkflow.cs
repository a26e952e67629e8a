/*
 * Defines the define-next-steps workflow, whose only chapter comes from
 * IDefineNextStepsTestChapterFactory. The factory builds it fresh or restores it from finished
 * results. Because the factory returns null when no matching result exists, the restoring overload
 * can yield a list whose single element is null.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class DefineNextStepsWorkflow : AquariusBaseWorkflow, IDefineNextStepsWorkflow
    {
        private readonly IDefineNextStepsTestChapterFactory _testChapterFactory;

        public override string Name => Lars3.WorkflowBase.Properties.WorkflowBaseText.DefineNextStepsTitle;

        public DefineNextStepsWorkflow(IDefineNextStepsTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// The chapter is always requested as TestChapterType.Full.
        /// </summary>
        protected override List<Lars3.Workflow.Chapter> CreateChapters()
        {
            return new List<Lars3.Workflow.Chapter>
            {
                _testChapterFactory.CreateTestChapter(Lars3.WorkflowBase.Workflow.TestChapterType.Full)
            };
        }

        protected override List<Lars3.Workflow.Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new List<Lars3.Workflow.Chapter> { _testChapterFactory.CreateTestChapter(finishedResults) };
        }
    }
}
