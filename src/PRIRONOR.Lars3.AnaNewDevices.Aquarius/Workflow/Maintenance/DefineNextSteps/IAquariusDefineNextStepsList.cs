using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// The choices of the define-next-steps step after the as-found tests: continue with the maintenance, repeat the adjustments, suspend the report or finish it.
    /// </summary>
    public interface IAquariusDefineNextStepsList : IDefineNextStepsList
    {
    }
}
