using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// Adjustments and the functional tests repeated after them, with the next steps to choose.
    /// </summary>
    public interface IRepeatAdjustmentsBaseWorkflow : IDefinableModulesWorkflow
    {
    }
}
