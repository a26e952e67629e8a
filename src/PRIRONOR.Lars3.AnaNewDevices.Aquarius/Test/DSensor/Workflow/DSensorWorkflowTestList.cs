using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DSensor.Workflow
{
    /// <summary>
    /// The dSens sensor tests run in this order, each by its device method (AquariusConstants.MethodName).
    /// </summary>
    public class DSensorWorkflowTestList : ChecklistBaseTestList, IDSensorWorkflowTestList
    {
        public string Title => AquariusText.PerformTest;

        public DSensorWorkflowTestList()
        {
            TestList = new[]
            {
                new ChecklistTestItem("1", AquariusTest.SensorCommunication, "A)", CreateOptions()),
                new ChecklistTestItem("2", AquariusTest.SensorFunctional, "B)", CreateOptions())
            };
        }
    }
}
