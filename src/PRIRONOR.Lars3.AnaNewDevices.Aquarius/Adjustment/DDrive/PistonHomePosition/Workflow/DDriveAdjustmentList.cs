using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonHomePosition.Workflow
{
    /// <summary>
    /// One item: the adjustment method of the piston home position of a dDrive (AquariusConstants.MethodName).
    /// </summary>
    public class DDriveAdjustmentList : ChecklistBaseTestList, IDDriveAdjustmentList
    {
        public string Title => AquariusText.PerformAdjustment;

        public DDriveAdjustmentList()
        {
            TestList = new ChecklistTestItem[]
            {
                new ChecklistTestItem("1", AquariusTest.PistonHomePositionAdjustment, "A)", CreateOptions(), false, true),
            };
        }
    }
}
