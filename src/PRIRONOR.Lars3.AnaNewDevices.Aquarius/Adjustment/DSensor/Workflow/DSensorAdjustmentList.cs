using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DSensor.Workflow
{
    /// <summary>
    /// One item: the adjustment method of the gain and offset of a polarized dSens sensor (AquariusConstants.MethodName).
    /// </summary>
    public class DSensorAdjustmentList : ChecklistBaseTestList, IDSensorAdjustmentList
    {
        public string Title => AquariusText.PerformAdjustment;

        public DSensorAdjustmentList()
        {
            TestList = new ChecklistTestItem[]
            {
                new ChecklistTestItem("1", AquariusTest.PolarizedSensorAdjustment, "A)", CreateOptions(), false, true),
            };
        }
    }
}
