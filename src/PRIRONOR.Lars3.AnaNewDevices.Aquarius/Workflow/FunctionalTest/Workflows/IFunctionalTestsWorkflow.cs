using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows
{
    /// <summary>
    /// The functional tests of the defined modules.
    /// </summary>
    public interface IFunctionalTestsWorkflow : IFunctionalTestsBaseWorkflow
    {
    }
}
