using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow
{
    /// <summary>
    /// Test and adjustment chapters of the balance maintenance with the balance base activities;
    /// the balance families replace single activities by overriding the Get...WorkflowItem methods.
    /// </summary>
    public class TestChapterFactory : TestChapterBaseFactory, IUniqueExtension
    {
        public TestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
        }
    }
}
