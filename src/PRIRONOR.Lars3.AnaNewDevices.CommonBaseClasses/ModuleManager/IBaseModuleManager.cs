/*
 * Looks up modules by type: all names and serial numbers, one serial number by module number, and
 * a synchronous software version, alongside an Initialize step taking a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager
{
  public interface IBaseModuleManager : IUniqueExtension
  {
    Task<ICollection<IModuleData>> GetModuleNamesAndSerialNumbersAsync(ModuleType moduleType, CancellationToken cancellationToken);

    Task<string> GetModuleSerialNumberAsync(ModuleType moduleType, int moduleNumber, CancellationToken cancellationToken);

    Task Initialize(CancellationToken cancellationToken);

    string GetSoftwareVersion(ModuleType moduleType, int moduleNumber, string moduleSerialNumber);
  }
}
