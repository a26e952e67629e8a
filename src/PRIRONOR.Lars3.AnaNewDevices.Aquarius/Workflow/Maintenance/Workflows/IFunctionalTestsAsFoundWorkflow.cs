using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The functional tests of the defined modules before the maintenance (as found).
    /// </summary>
    public interface IFunctionalTestsAsFoundWorkflow : IDefinableModulesWorkflow
    {
    }
}
