// Stand-in for the device database server (DSM): sessions and device records from the in-memory
// DsmDatabase. Compiled into the program (see PRIRONOR.Lars3.csproj).
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM;

namespace Stubs.Dsm
{
  /// <summary>
  /// IDsmService over the stand-in database.
  /// </summary>
  public class DsmServiceStandIn : IDsmService
  {
    private readonly DsmDatabase _database;

    public DsmServiceStandIn(DsmDatabase database)
    {
      _database = database;
    }

    public Task<IDsmSession> GetDsmSessionAsync()
    {
      var user = _database.User;
      if (user == null)
        throw new DsmNoUserException();

      return Task.FromResult<IDsmSession>(new DsmSession(user, _database.Version));
    }

    /// <summary>
    /// The records of the serial number; an empty serial number lists every record.
    /// </summary>
    public Task<IDsmDevice[]> GetDsmDevices(string serialNumber)
    {
      return Task.FromResult(_database.Devices.Where(d => string.IsNullOrEmpty(serialNumber) || d.SerialNumber == serialNumber).Cast<IDsmDevice>().ToArray());
    }

    private class DsmSession : IDsmSession
    {
      public DsmSession(IDsmUser user, string dsmVersion)
      {
        User = user;
        DsmVersion = dsmVersion;
      }

      public IDsmUser User { get; }

      public string DsmVersion { get; }
    }
  }
}
