/*
 * Supplies the one-item test list for the piston force V2 adjustment: item "1", labeled "A)", of
 * type PistonForceV2Adjustment, with options from CreateOptions.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForceV2
{
    public class PistonForceV2AdjustmentList : ChecklistBaseTestList, IPistonForceV2AdjustmentList
    {
        public string Title => AquariusText.PerformAdjustment;

        /// <summary>
        /// Marked so that code analysis does not flag the constructor, which is never called
        /// directly in code.
        /// </summary>
        [UsedImplicitly]
        public PistonForceV2AdjustmentList()
        {
            TestList = new ChecklistTestItem[]
            {
                new ChecklistTestItem("1", AquariusTest.PistonForceV2Adjustment, "A)", CreateOptions(), false, true),
            };
        }
    }
}
