/*
 * Adds to the base property list the module data the list belongs to and a settable select-all
 * flag.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters
{
    public interface IDevicePropertiesList : IDevicePropertiesBaseList
    {
        IModuleData ModuleData { get; }
        bool AllSelected { get; set; }
    }
}
