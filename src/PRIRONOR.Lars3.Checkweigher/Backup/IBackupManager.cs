using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// Stores backups of the checkweigher files locally and in the DSM storage, and restores them.
    /// </summary>
    public interface IBackupManager
    {
        /// <summary>
        /// Downloads the backup folder from the device and stores it.
        /// </summary>
        Task CreateBackup(IBackup backup, CancellationToken cancellationToken);

        /// <summary>
        /// Stores a backup folder that was imported from disk.
        /// </summary>
        Task ImportBackup(IBackup backup, CancellationToken cancellationToken);

        /// <summary>
        /// Lists the backups of the connected device on record in the DSM, newest first.
        /// </summary>
        Task<IList<RestoreItem>> GetAllDsmBackups(CancellationToken cancellationToken);

        /// <summary>
        /// Fetches the archive of a backup on record into the local backup folder.
        /// </summary>
        Task DownloadBackup(RestoreItem item, CancellationToken cancellationToken);

        /// <summary>
        /// Uploads a backup archive or folder to the device.
        /// </summary>
        Task RestoreToDevice(string archive, CancellationToken cancellationToken);

        /// <summary>
        /// Copies a backup archive or folder into a folder on disk.
        /// </summary>
        void RestoreToDirectory(string archive, string directory);
    }
}
