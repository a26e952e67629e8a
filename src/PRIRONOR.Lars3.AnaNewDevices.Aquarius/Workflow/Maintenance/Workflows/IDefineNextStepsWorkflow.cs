using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The step in which the technician chooses how the maintenance goes on.
    /// </summary>
    public interface IDefineNextStepsWorkflow : IAquariusBaseWorkflow
    {
    }
}
