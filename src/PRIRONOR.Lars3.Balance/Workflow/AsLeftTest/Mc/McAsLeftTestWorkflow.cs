using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.AsLeftTest.Mc
{
    /// <summary>
    /// The tests of the mass comparator as left, in the test set chapter of the mass comparator
    /// test chapter factory (headed by the certificate item); it can finish once its mandatory
    /// tests have a result.
    /// </summary>
    public class McAsLeftTestWorkflow : TestChapterBaseWorkflow, IMcAsLeftTestWorkflow, IUniqueExtension
    {
        public McAsLeftTestWorkflow(McTestChapterFactory testChapterFactory)
            : base(testChapterFactory, TestChapterType.TestSetOnly)
        {
        }

        public override string Name
        {
            get { return Text.AsLeftTestMCWorkflowTitle; }
        }
    }
}
