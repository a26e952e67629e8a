using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.AsFoundTest.Mc
{
    /// <summary>
    /// The tests of the mass comparator as found, in the quick test chapter of the mass comparator
    /// test chapter factory; it can finish once its mandatory tests have a result.
    /// </summary>
    public class McAsFoundTestWorkflow : TestChapterBaseWorkflow, IMcAsFoundTestWorkflow, IUniqueExtension
    {
        public McAsFoundTestWorkflow(McTestChapterFactory testChapterFactory)
            : base(testChapterFactory, TestChapterType.QuickTest)
        {
        }

        public override string Name
        {
            get { return Text.AsFoundTestMCWorkflowTitle; }
        }
    }
}
