namespace PRIRONOR.Lars3.Balance.Workflow.AsLeftTest.Mc
{
    /// <summary>
    /// The as-left tests of the mass comparator maintenance.
    /// </summary>
    public interface IMcAsLeftTestWorkflow : IAsLeftTestWorkflow
    {
    }
}
