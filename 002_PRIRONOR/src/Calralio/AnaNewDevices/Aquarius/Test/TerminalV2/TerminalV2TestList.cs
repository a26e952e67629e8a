using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Data.TestResultDatabase;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.TerminalV2
{
    /// <summary>
    /// Terminal checklist with a single step, labelled 1 and A).
    /// </summary>
    public class TerminalV2TestList : ChecklistBaseTestList, ITerminalV2TestList
    {
        public string Title => AquariusText.PerformTest;
        
        public TerminalV2TestList()
        {
            TestList = new[]
            {
                new ChecklistTestItem(
                    "1",
                    AquariusTest.TerminalV2,
                    "A)",
                    CreateOptions())
            };
        }
    }
}
