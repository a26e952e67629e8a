using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection
{
    /// <summary>
    /// The first part of the balance maintenance: cleaning and inspection of the balance. The
    /// maintenance shows the as-found tests once it can finish.
    /// </summary>
    public interface ICleaningAndInspectionWorkflow : IWorkflow
    {
    }
}
