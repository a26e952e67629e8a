using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.Burette.Workflow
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
