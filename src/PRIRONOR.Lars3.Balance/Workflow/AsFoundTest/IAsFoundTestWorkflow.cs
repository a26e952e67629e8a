using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.AsFoundTest
{
    /// <summary>
    /// The tests of the balance maintenance run on the balance as it was found, before anything is
    /// adjusted. The maintenance shows the as-left tests once it can finish.
    /// </summary>
    public interface IAsFoundTestWorkflow : IWorkflow
    {
    }
}
