/*
 * Builds the generator electrode test checklist with two entries, the interface test and the
 * functional test, numbered 1 and 2 and labelled A) and B).
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode
{
    public class GeneratorElectrodeTestList : ChecklistBaseTestList, IGeneratorElectrodeTestList
    {

        public string Title => AquariusText.PerformTest;

        public GeneratorElectrodeTestList()
        {
            // Each item gets its own CreateOptions() result, so the items do not share options.
            TestList = new List<ChecklistTestItem>
            {
                new ChecklistTestItem("1", AquariusTest.GeneratorElectrodeInterface, "A)", CreateOptions()),
                new ChecklistTestItem("2", AquariusTest.GeneratorElectrodeFunctional, "B)", CreateOptions())
            }.ToArray();
        }
    }
}
