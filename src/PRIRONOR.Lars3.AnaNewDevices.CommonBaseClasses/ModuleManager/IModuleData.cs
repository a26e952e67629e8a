/*
 * Identifies one module by name, serial number, type and number; only the software version is
 * settable.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager
{
  public interface IModuleData
  {
    string Name { get; }
    string SerialNumber { get; }
    ModuleType ModuleType { get; }
    int ModuleNumber { get; }
    bool IsInDsm { get; }
    string SoftwareVersion { get; set; }
  }
}
