/*
 * Declares a workflow collection contract that also requires initialization and exposes a single
 * functional-test workflow.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.FunctionalTestReport.Data
{
    public interface ISingleModuleFunctionalTestsWorkflowCollection : IAquariusBaseWorkflowCollection, IInitializable, IUniqueExtension
    {
        /// <summary>
        /// Getter only, so callers cannot replace the workflow through this interface.
        /// </summary>
        IFunctionalTestsWorkflow FunctionalTestsWorkflow { get; }
    }
}
