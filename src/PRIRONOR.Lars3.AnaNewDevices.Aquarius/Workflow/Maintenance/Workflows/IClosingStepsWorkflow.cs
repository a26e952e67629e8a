using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The closing steps of a maintenance: counters, service date and the report.
    /// </summary>
    public interface IClosingStepsWorkflow : IDefinableModulesWorkflow
    {
    }
}
