using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.AsLeftTest
{
    /// <summary>
    /// The adjustments and the tests of the balance maintenance run on the balance as it is left.
    /// Its first chapter may start with the certificate item. The maintenance shows the service data
    /// once it can finish.
    /// </summary>
    public interface IAsLeftTestWorkflow : IWorkflow
    {
    }
}
