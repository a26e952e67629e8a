/*
 * Sets up the checklist that the burette workflow test activity receives through
 * IBuretteWorkflowTestList. It has the same steps as the single-module list, so a change to the
 * steps in one list must be made in the other as well.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow
{
    /// <summary>
    /// Same two steps as the single-module burette list, kept as a separate type for the workflow's
    /// own interface.
    /// </summary>
    public class BuretteWorkflowTestList : ChecklistBaseTestList, IBuretteWorkflowTestList
    {
        public string Title => AquariusText.PerformTest;
        
        public BuretteWorkflowTestList()
        {
            // TestList is filled in the constructor, so it is set before anyone reads it. The
            // array order is the run order: the RFID check (1, A) comes before rinsing (2, B).
            TestList = new[]
            {
                new ChecklistTestItem(
                    "1",
                    AquariusTest.BuretteRfid,
                    "A)",
                    CreateOptions()),
                new ChecklistTestItem(
                    "2",
                    AquariusTest.RinseBurette,
                    "B)",
                    CreateOptions())
            };
        }
    }
}
