/*
 * Lists the four checks of the DDrive workflow test in run order: MovePiston, PistonForce,
 * BuretteRfid and PistonStroke, numbered 1 to 4 and tagged A) to D).
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow
{
    public class DDriveWorkflowTestList : ChecklistBaseTestList, IDDriveWorkflowTestList
    {
        public string Title => AquariusText.PerformTest;

        public DDriveWorkflowTestList()
        {
            // Each item calls the inherited CreateOptions itself, so no two tests share option
            // objects and an answer chosen for one cannot show on another.
            TestList = new[]
            {
                new ChecklistTestItem(
                    "1",
                    AquariusTest.MovePiston,
                    "A)",
                    CreateOptions()),
                new ChecklistTestItem(
                    "2",
                    AquariusTest.PistonForce,
                    "B)",
                    CreateOptions()),
                new ChecklistTestItem(
                    "3",
                    AquariusTest.BuretteRfid,
                    "C)",
                    CreateOptions()),
                new ChecklistTestItem(
                    "4",
                    AquariusTest.PistonStroke,
                    "D)",
                    CreateOptions())
            };
        }
    }
}
