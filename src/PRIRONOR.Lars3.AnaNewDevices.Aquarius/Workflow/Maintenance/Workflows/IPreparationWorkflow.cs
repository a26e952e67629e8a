using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The preparation steps of a maintenance.
    /// </summary>
    public interface IPreparationWorkflow : IAquariusBaseWorkflow
    {
    }
}
