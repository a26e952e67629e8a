using System.Threading.Tasks;

namespace PRIRONOR.Lars3.DSM.PsdFile.V1
{
  /// <summary>
  /// The file service of the device database: product data files (cell data, analog PCB data,
  /// device configurations) filed by key, organization type and device type.
  /// </summary>
  public interface IPsdFileService
  {
    /// <summary>
    /// The newest file filed under the key for the organization and device type, or null when
    /// there is none.
    /// </summary>
    Task<PsdFileData> GetLatestPsdFileAsync(string fileKey, int organizationType, int deviceType);
  }
}
