using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensationV2
{
    /// <summary>
    /// One item: the adjustment method of the spindle compensation of a dDrive (firmware version 2 and later) (AquariusConstants.MethodName).
    /// </summary>
    public class SpindleCompensationV2AdjustmentList : ChecklistBaseTestList, ISpindleCompensationV2AdjustmentList
    {
        public string Title => AquariusText.PerformAdjustment;

        public SpindleCompensationV2AdjustmentList()
        {
            TestList = new ChecklistTestItem[]
            {
                new ChecklistTestItem("1", AquariusTest.SpindleCompensationV2Adjustment, "A)", CreateOptions(), false, true),
            };
        }
    }
}
