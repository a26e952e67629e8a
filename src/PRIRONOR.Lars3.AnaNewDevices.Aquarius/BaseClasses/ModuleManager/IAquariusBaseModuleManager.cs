/*
 * Adds to the common module manager a lookup of the test settings for one module, chosen by
 * Aquarius test type and serial number.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager
{
    public interface IAquariusBaseModuleManager : IBaseModuleManager, IUniqueExtension
    {
        IModuleTestSettings GetModuleTestSettings(AquariusTest testType, string serialNumber);
    }
}
