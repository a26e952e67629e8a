using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.AsFoundTest
{
    /// <summary>
    /// The tests of the balance as found, in the chapter the test chapter factory of the balance
    /// builds for the quick test; it can finish once its mandatory tests have a result.
    /// </summary>
    public class AsFoundTestWorkflow : TestChapterBaseWorkflow, IAsFoundTestWorkflow, IUniqueExtension
    {
        public AsFoundTestWorkflow(ITestChapterBaseFactory testChapterFactory)
            : base(testChapterFactory, TestChapterType.QuickTest)
        {
        }

        public override string Name
        {
            get { return Text.AsFoundTestWorkflowTitle; }
        }
    }
}
