using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The define-modules workflow of the preventive maintenance: a single chapter; once it can
    /// finish, the maintenance report rebuilds the chapters of the following workflows from the
    /// defined modules.
    /// </summary>
    public class DefineModulesWorkflow : AquariusBaseWorkflow, IDefineModulesWorkflow
    {
        private readonly IDefineModulesTestChapterFactory _testChapterFactory;

        public override string Name => AquariusText.DefineModulesWorkflowTItle;

        public DefineModulesWorkflow(IDefineModulesTestChapterFactory testChapterFactory)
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
