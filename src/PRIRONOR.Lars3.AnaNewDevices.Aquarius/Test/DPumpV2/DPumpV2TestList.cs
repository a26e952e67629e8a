/*
 * Builds the checklist for the dosing pump V2 test activity, whose constructor asks for
 * IDPumpV2TestList.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2
{
    /// <summary>
    /// Dosing pump checklist with a single fill-and-drain step.
    /// </summary>
    public class DPumpV2TestList : ChecklistBaseTestList, IDPumpV2TestList
    {
        public string Title => AquariusText.PerformTest;

        public DPumpV2TestList()
        {
            // Any new step goes after this one as "2" with "B)", so the numbers and letters stay
            // in order.
            TestList = new[]
            {
                new ChecklistTestItem("1", AquariusTest.FillAndDrain, "A)", CreateOptions())
            };
        }
    }
}
