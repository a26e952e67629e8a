/*
 * Defines the contract for a remote file store session: connect, list and time-stamp remote paths,
 * move whole folders or single files between local storage and the store, and disconnect. Listing
 * entries expose only a full name and a modified time. RemoteFileStoreException is the store's own
 * error type.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher
{
    public interface IRemoteFileStoreClient : IDisposable
    {
        Task ConnectAsync(CancellationToken cancellationToken);

        Task DisconnectAsync(CancellationToken cancellationToken);

        Task<IRemoteItem[]> GetListingAsync(string path, CancellationToken cancellationToken);

        Task<DateTime> GetModifiedTimeAsync(string path, CancellationToken cancellationToken);

        Task DownloadDirectoryAsync(string localFolder, string remoteFolder, CancellationToken cancellationToken);

        Task UploadDirectoryAsync(string localFolder, string remoteFolder, CancellationToken cancellationToken);

        Task DeleteDirectoryAsync(string remoteFolder, CancellationToken cancellationToken);

        Task<bool> DownloadAsync(Stream stream, string remoteFile, CancellationToken cancellationToken);

        Task<bool> UploadAsync(Stream stream, string remoteFile, CancellationToken cancellationToken);
    }

    public interface IRemoteItem
    {
        string FullName { get; }

        DateTime Modified { get; }
    }

    [Serializable]
    public class RemoteFileStoreException : Exception
    {
        public RemoteFileStoreException() { }
        public RemoteFileStoreException(string message) : base(message) { }
        public RemoteFileStoreException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Restores the exception from serialized data, as binary serialization of a [Serializable]
        /// exception requires.
        /// </summary>
        protected RemoteFileStoreException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
