/*
 * Test checklist for a single generator electrode module. It has the same two items as the general
 * electrode test list, numbered 1 and 2 and labelled A) and B), but item 1 uses the single-module
 * interface test.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule
{
    public class GeneratorElectrodeTestSingleModuleList : ChecklistBaseTestList, IGeneratorElectrodeTestSingleModuleList
    {
        public string Title => AquariusText.PerformTest;

        public GeneratorElectrodeTestSingleModuleList()
        {
            // Both items call CreateOptions() separately, so each holds its own options.
            TestList = new List<ChecklistTestItem>
            {
                new ChecklistTestItem("1", AquariusTest.GeneratorElectrodeInterfaceSingleModule, "A)", CreateOptions()),
                new ChecklistTestItem("2", AquariusTest.GeneratorElectrodeFunctional, "B)", CreateOptions())
            }.ToArray();
        }
    }
}
