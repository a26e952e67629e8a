using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.AsLeftTest
{
    /// <summary>
    /// The tests of the balance as left, in the chapter the test chapter factory of the balance
    /// builds for the test set (headed by the certificate item); it can finish once its mandatory
    /// tests have a result.
    /// </summary>
    public class AsLeftTestWorkflow : TestChapterBaseWorkflow, IAsLeftTestWorkflow, IUniqueExtension
    {
        public AsLeftTestWorkflow(ITestChapterBaseFactory testChapterFactory)
            : base(testChapterFactory, TestChapterType.TestSetOnly)
        {
        }

        public override string Name
        {
            get { return Text.AsLeftTestWorkflowTitle; }
        }
    }
}
