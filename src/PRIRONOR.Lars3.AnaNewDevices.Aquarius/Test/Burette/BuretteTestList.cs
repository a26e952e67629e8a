/*
 * Defines the two automated burette tests, AquariusTest.BuretteRfid then
 * AquariusTest.RinseBurette, numbered 1 and 2 and tagged A) and B), under a shared perform-test
 * title.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    public class BuretteTestList : ChecklistBaseTestList, IBuretteTestList
    {
        public string Title => AquariusText.PerformTest;

        public BuretteTestList()
        {
            // CreateOptions comes from ChecklistBaseTestList and is called once per item, so each
            // test gets its own answer options; the array order is the order the tests are listed.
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
