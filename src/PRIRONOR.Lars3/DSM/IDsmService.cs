using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.DSM
{
  /// <summary>
  /// The device database (DSM): the session of the signed-in technician and the device records.
  /// </summary>
  public interface IDsmService
  {
    /// <summary>
    /// Opens a session for the technician signed in to the database. Throws DsmNoUserException
    /// when nobody is signed in and DsmNoServiceException when the database cannot be reached.
    /// </summary>
    Task<IDsmSession> GetDsmSessionAsync();

    /// <summary>
    /// All device records with this serial number; an empty array when there is none.
    /// </summary>
    Task<IDsmDevice[]> GetDsmDevices(string serialNumber);
  }

  /// <summary>
  /// A session with the device database.
  /// </summary>
  public interface IDsmSession
  {
    IDsmUser User { get; }

    string DsmVersion { get; }
  }

  /// <summary>
  /// The signed-in service technician.
  /// </summary>
  public interface IDsmUser
  {
    string TechnicianId { get; }

    string DisplayName { get; }

    string FirstName { get; }

    string LastName { get; }

    /// <summary>
    /// Names of the skills the technician holds; device infos and connectors are filtered by them.
    /// </summary>
    IEnumerable<string> Skills { get; }
  }
}
