using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.MainDevice.Workflow
{
    /// <summary>
    /// The titrator (main device) tests run in this order, each by its device method (AquariusConstants.MethodName).
    /// </summary>
    public class MainDeviceWorkflowTestList : ChecklistBaseTestList, IMainDeviceWorkflowTestList
    {
        public string Title => AquariusText.PerformTest;

        public MainDeviceWorkflowTestList()
        {
            TestList = new[]
            {
                new ChecklistTestItem("1", AquariusTest.Usb, "A)", CreateOptions()),
                new ChecklistTestItem("2", AquariusTest.EthernetInterface, "B)", CreateOptions()),
                new ChecklistTestItem("3", AquariusTest.ActorBus, "C)", CreateOptions()),
                new ChecklistTestItem("4", AquariusTest.SensorInput, "D)", CreateOptions()),
                new ChecklistTestItem("5", AquariusTest.InternalStirrer, "E)", CreateOptions()),
                new ChecklistTestItem("6", AquariusTest.SensorCable, "F)", CreateOptions())
            };
        }
    }
}
