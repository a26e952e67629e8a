// Stand-in for the file service of the device database server (DSM): product data files stored
// in the in-memory DsmDatabase under PsdFiles/<organization type>/<device type>/<file name>.
// Compiled into the program (see PRIRONOR.Lars3.csproj).
using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM.PsdFile.V1;

namespace Stubs.Dsm
{
  /// <summary>
  /// IPsdFileService over the stand-in database; the file data goes out encrypted by the ARM
  /// stand-in, as the program decrypts it with IArmService.Decrypt.
  /// </summary>
  public class PsdFileServiceStandIn : IPsdFileService
  {
    private readonly DsmDatabase _database;
    private readonly ArmServiceStandIn _armService;

    public PsdFileServiceStandIn(ArmServiceStandIn armService)
    {
      _armService = armService;
      _database = armService.Database;
    }

    /// <summary>
    /// Server folder of the files of an organization and device type.
    /// </summary>
    public static string FolderOf(int organizationType, int deviceType)
    {
      return "PsdFiles/" + organizationType + "/" + deviceType + "/";
    }

    /// <summary>
    /// Of the files in the folder whose name starts with the key, the one last in name order
    /// (the names carry the version); null when none.
    /// </summary>
    public Task<PsdFileData> GetLatestPsdFileAsync(string fileKey, int organizationType, int deviceType)
    {
      var folder = FolderOf(organizationType, deviceType);
      var path = _database.FilePaths
        .Where(p => p.StartsWith(folder, StringComparison.OrdinalIgnoreCase)
                    && p.Substring(folder.Length).StartsWith(fileKey ?? string.Empty, StringComparison.Ordinal))
        .OrderBy(p => p, StringComparer.Ordinal)
        .LastOrDefault();

      if (path == null)
        return Task.FromResult<PsdFileData>(null);

      return Task.FromResult(new PsdFileData
      {
        FileName = path.Substring(folder.Length),
        FileData = _armService.Encrypt(Convert.ToBase64String(_database.GetFile(path)))
      });
    }
  }
}
