using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// The choices of the define-next-steps step after the repeated adjustments: continue, suspend the report or finish it without further maintenance.
    /// </summary>
    public interface IAquariusSpecialDefineNextStepsList : IDefineNextStepsList
    {
    }
}
