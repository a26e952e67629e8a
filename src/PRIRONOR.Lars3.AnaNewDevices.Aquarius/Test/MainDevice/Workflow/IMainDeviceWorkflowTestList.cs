using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.MainDevice.Workflow
{
    /// <summary>
    /// The tests of the titrator (main device) functional test in the workflows.
    /// </summary>
    public interface IMainDeviceWorkflowTestList : ITestList
    {
    }
}
