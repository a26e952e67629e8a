using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows
{
    /// <summary>
    /// The closing steps of a functional test report.
    /// </summary>
    public interface IClosingStepsWorkflow : IAquariusBaseWorkflow
    {
    }
}
