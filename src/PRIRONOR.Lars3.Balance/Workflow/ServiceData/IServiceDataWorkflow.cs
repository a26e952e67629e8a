using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.ServiceData
{
    /// <summary>
    /// The service data the balance maintenance writes into the balance (service date and the
    /// like). The maintenance shows its closing chapters once it can finish.
    /// </summary>
    public interface IServiceDataWorkflow : IWorkflow
    {
    }
}
