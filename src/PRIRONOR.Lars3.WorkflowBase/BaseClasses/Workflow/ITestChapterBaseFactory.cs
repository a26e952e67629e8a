using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow
{
    /// <summary>
    /// Test chapter factory of the device families whose factories build on
    /// <see cref="WorkflowTestChapterBaseFactory"/>; the device interfaces extend it.
    /// </summary>
    public interface ITestChapterBaseFactory : IWorkflowTestChapterBaseFactory
    {
    }
}
