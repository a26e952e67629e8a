/*
 * Implements the remote file store over FTP with FluentFTP, rooting every remote path under /HMI.
 * Each call joins the given path to that base with Path.Combine and forwards to the matching
 * FtpClient method. Listing results are wrapped in FtpRemoteItem, so callers see only IRemoteItem.
 * Dispose releases the underlying client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FluentFTP;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Checkweigher
{
    internal class FtpRemoteFileStoreClient : IRemoteFileStoreClient
    {
        private readonly FtpClient _client;

        /// <summary>
        /// Path.Combine keeps this base only for relative arguments; a rooted argument such as
        /// "/Data" replaces it.
        /// </summary>
        private const string _basePath = @"/HMI";

        /// <summary>
        /// Only creates the client with its credentials, and no connection is made here.
        /// </summary>
        public FtpRemoteFileStoreClient(string host, string user, string password)
        {
            _client = new FtpClient(host)
            {
                Credentials = new NetworkCredential(user, password)
            };
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            await _client.ConnectAsync(cancellationToken);
        }

        public Task DisconnectAsync(CancellationToken cancellationToken)
        {
            return _client.DisconnectAsync(cancellationToken);
        }

        public async Task<IRemoteItem[]> GetListingAsync(string path, CancellationToken cancellationToken)
        {
            var items = await _client.GetListingAsync(Path.Combine(_basePath, path), cancellationToken);
            return items.Select(item => new FtpRemoteItem() { Item = item }).Cast<IRemoteItem>().ToArray();
        }

        public Task<DateTime> GetModifiedTimeAsync(string path, CancellationToken cancellationToken)
        {
            return _client.GetModifiedTimeAsync(Path.Combine(_basePath, path), cancellationToken);
        }

        /// <summary>
        /// Update mode copies remote files that are new or changed into the local folder,
        /// overwriting local copies, with no transfer verification.
        /// </summary>
        public Task DownloadDirectoryAsync(string localFolder, string remoteFolder, CancellationToken cancellationToken)
        {
            remoteFolder = Path.Combine(_basePath, remoteFolder);
            return _client.DownloadDirectoryAsync(localFolder, remoteFolder, FtpFolderSyncMode.Update,
                FtpLocalExists.Overwrite, FtpVerify.None, null, null, cancellationToken);
        }

        /// <summary>
        /// Mirror mode makes the remote folder match the local one, which also removes remote files
        /// that are absent locally. Existing remote files are overwritten.
        /// </summary>
        public Task UploadDirectoryAsync(string localFolder, string remoteFolder, CancellationToken cancellationToken)
        {
            remoteFolder = Path.Combine(_basePath, remoteFolder);
            return _client.UploadDirectoryAsync(localFolder, remoteFolder, FtpFolderSyncMode.Mirror,
                FtpRemoteExists.Overwrite, FtpVerify.None, null, null, cancellationToken);
        }

        public Task DeleteDirectoryAsync(string remoteFolder, CancellationToken cancellationToken)
        {
            return _client.DeleteDirectoryAsync(Path.Combine(_basePath, remoteFolder), cancellationToken);
        }

        public Task<bool> DownloadAsync(Stream stream, string remoteFile, CancellationToken cancellationToken)
        {
            // Starts at offset 0 with no progress callback, and the library's bool result is
            // passed through.
            return _client.DownloadAsync(stream, Path.Combine(_basePath, remoteFile), 0, null, cancellationToken);
        }

        public async Task<bool> UploadAsync(Stream stream, string remoteFile, CancellationToken cancellationToken)
        {
            // Parent folders are not created. Only FtpStatus.Success counts as true, so a skipped
            // or failed upload returns false.
            return await _client.UploadAsync(stream, Path.Combine(_basePath, remoteFile), FtpRemoteExists.Overwrite, createRemoteDir: false, null, cancellationToken) == FtpStatus.Success;
        }
    }

    /// <summary>
    /// Adapts a FluentFTP listing entry. Item must be set before FullName or Modified is read.
    /// </summary>
    internal class FtpRemoteItem : IRemoteItem
    {
        internal FtpListItem Item { get; set; }

        public string FullName => Item.FullName;
        public DateTime Modified => Item.Modified;
    }
}
