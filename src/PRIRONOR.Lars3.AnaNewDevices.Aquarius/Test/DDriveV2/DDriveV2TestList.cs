using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDriveV2
{
    /// <summary>
    /// Test list for d-drive v2.0
    /// </summary>
    public class DDriveV2TestList : ChecklistBaseTestList, IDDriveV2TestList
    {
        /// <summary>
        /// Gets a value representing the title of the test activity.
        /// </summary>
        public string Title => AquariusText.PerformTest;

        /// <summary>
        /// Initializes a new instance of the <see cref="DDriveV2TestList"/> class.
        /// </summary>
        public DDriveV2TestList()
        {
            // The five items are numbered "1" to "5" and labelled "A)" to "E)" in the same order,
            // so adding or reordering an item means keeping both sequences aligned. Each item gets
            // its own options from CreateOptions, so an answer on one item is not shared with
            // another.
            TestList = new[]
            {
                new ChecklistTestItem("1", BaseClasses.Data.AquariusTest.MovePiston, "A)", CreateOptions()),
                new ChecklistTestItem("2", BaseClasses.Data.AquariusTest.PistonForce, "B)", CreateOptions()),
                new ChecklistTestItem("3", BaseClasses.Data.AquariusTest.DDriveRfid, "C)", CreateOptions()),
                new ChecklistTestItem("4", BaseClasses.Data.AquariusTest.PistonStroke, "D)", CreateOptions()),
                new ChecklistTestItem("5", BaseClasses.Data.AquariusTest.LockingMechanism, "E)", CreateOptions())
            };
        }
    }
}
