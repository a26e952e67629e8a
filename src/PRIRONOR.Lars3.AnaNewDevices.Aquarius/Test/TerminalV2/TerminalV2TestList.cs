/*
 * Builds the checklist behind ITerminalV2TestList: one item whose options come from the inherited
 * CreateOptions. The result the technician picks for it becomes the outcome of the terminal test.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2
{
    /// <summary>
    /// Terminal checklist with a single step, labelled 1 and A).
    /// </summary>
    public class TerminalV2TestList : ChecklistBaseTestList, ITerminalV2TestList
    {
        public string Title => AquariusText.PerformTest;
        
        public TerminalV2TestList()
        {
            // The array holds one item, labelled "1" and "A)". A second step would need "2" and
            // "B)" so the displayed labels keep matching the run order.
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
