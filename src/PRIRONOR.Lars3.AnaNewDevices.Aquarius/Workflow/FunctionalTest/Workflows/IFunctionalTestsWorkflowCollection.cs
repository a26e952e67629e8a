/*
 * A workflow collection that also exposes its functional tests workflow directly.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows
{
    public interface IFunctionalTestsWorkflowCollection : IAquariusBaseWorkflowCollection
    {
        IFunctionalTestsWorkflow FunctionalTestsWorkflow { get; }
    }
}
