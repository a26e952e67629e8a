/*
 * Extends the base module manager with two operations: updating a module's software version, found
 * by module type and serial number, and saving the defined modules.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined
{
    public interface IDefinedBaseModuleManager : IAquariusBaseModuleManager
    {
        void UpdateSoftwareVersion(ModuleType moduleType, string serialNumber, string newSoftwareVersion);

        void SaveDefinedModules();
    }
}
