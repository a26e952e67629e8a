/*
 * A checklist item that also supplies its settings: a list of full config file paths and a
 * GenericRecord of test settings.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    public interface IChecklistTestItemWithSettings : IChecklistTestItem
    {
        List<string> GetConfigFileFullPathList();

        GenericRecord GetTestSettings();
    }
}
