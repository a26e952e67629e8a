using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DSensor.Workflow
{
    /// <summary>
    /// The tests of the dSens sensor functional test in the workflows.
    /// </summary>
    public interface IDSensorWorkflowTestList : ITestList
    {
    }
}
