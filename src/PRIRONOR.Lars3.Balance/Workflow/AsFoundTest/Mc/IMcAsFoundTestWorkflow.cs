namespace PRIRONOR.Lars3.Balance.Workflow.AsFoundTest.Mc
{
    /// <summary>
    /// The as-found tests of the mass comparator maintenance.
    /// </summary>
    public interface IMcAsFoundTestWorkflow : IAsFoundTestWorkflow
    {
    }
}
