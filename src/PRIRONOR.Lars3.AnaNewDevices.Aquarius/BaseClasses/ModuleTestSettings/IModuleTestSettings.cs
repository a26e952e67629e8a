/*
 * Per-module test settings, offered as a list of configuration file names and as a generic record
 * from the PdkDb namespace.
 */
using System.Collections.Generic;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings
{
    public interface IModuleTestSettings
    {
        List<string> CreateConfigFilesAndGetFileNames();
        GenericRecord GetTestSettings();
    }
}
