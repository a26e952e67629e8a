using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Data.TestResultDatabase;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.DPumpV2
{
    /// <summary>
    /// Dosing pump checklist with a single fill-and-drain step.
    /// </summary>
    public class DPumpV2TestList : ChecklistBaseTestList, IDPumpV2TestList
    {
        public string Title => AquariusText.PerformTest;

        public DPumpV2TestList()
        {
            TestList = new[]
            {
                new ChecklistTestItem("1", AquariusTest.FillAndDrain, "A)", CreateOptions())
            };
        }
    }
}
