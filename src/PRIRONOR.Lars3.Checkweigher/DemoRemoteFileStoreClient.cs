/*
 * Implements the remote file store client on a local folder, so demo mode can run without a device
 * file server. Every remote path is combined with the root folder given at construction. Connect,
 * disconnect and dispose do nothing. All work runs synchronously before an already-completed task
 * is returned.
 */
using PRIRONOR.Lars3.Connector;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher
{
    public class DemoRemoteFileStoreClient : IRemoteFileStoreClient
    {
        private readonly string _path;

        public DemoRemoteFileStoreClient(string path)
        {
            _path = path;
        }

        #region IRemoteFileStoreClient
        public void Dispose()
        {
        }

        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public Task DisconnectAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public Task<IRemoteItem[]> GetListingAsync(string path, CancellationToken cancellationToken)
        {
            var itemList = new List<IRemoteItem>();
            // Directories are listed before files. Both carry full local paths and their last
            // write time.
            foreach (var directory in Directory.GetDirectories(Path.Combine(_path,path)))
            {
                itemList.Add(new DemoRemoteItem() { FullName = directory, Modified = File.GetLastWriteTime(directory) });
            }

            foreach(var file in Directory.GetFiles(Path.Combine(_path, path)))
            {
                itemList.Add(new DemoRemoteItem() { FullName = file, Modified = File.GetLastWriteTime(file) });
            }

            return Task.FromResult(itemList.ToArray());
        }

        public Task<DateTime> GetModifiedTimeAsync(string path, CancellationToken cancellationToken)
        {
            return Task.FromResult(File.GetLastWriteTime(Path.Combine(_path, path)));
        }

        public Task DownloadDirectoryAsync(string localFolder, string remoteFolder, CancellationToken cancellationToken)
        {
            // The first argument of CopyDirectoryRecursively is the destination, so this copies
            // from the demo folder into localFolder.
            CopyDirectoryRecursively(localFolder, Path.Combine(_path,remoteFolder));
            return Task.FromResult(0);
        }

        public Task UploadDirectoryAsync(string localFolder, string remoteFolder, CancellationToken cancellationToken)
        {
            // With the arguments in this order, localFolder is copied into the remote folder under
            // the demo root.
            CopyDirectoryRecursively(Path.Combine(_path, remoteFolder), localFolder);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Creates the destination first, then copies files with overwrite and recurses into each
        /// subfolder by its last path segment. For example, a source folder containing B/x.txt
        /// yields destination/B/x.txt.
        /// </summary>
        private static void CopyDirectoryRecursively(string localFolder, string remoteFolder)
        {
            Directory.CreateDirectory(localFolder);
            foreach (string file in Directory.GetFiles(remoteFolder))
            {
                var dest = Path.Combine(localFolder, Path.GetFileName(file));
                File.Copy(file, dest, true);
            }
            foreach (string folder in Directory.GetDirectories(remoteFolder))
            {
                var name = folder.Split(Path.DirectorySeparatorChar).Last();
                CopyDirectoryRecursively(Path.Combine(localFolder, name), Path.Combine(remoteFolder, name));
            }
        }


        public Task DeleteDirectoryAsync(string remoteFolder, CancellationToken cancellationToken)
        {
            var directory = Path.Combine(_path, remoteFolder);
            // A missing directory is a no-op; otherwise it is deleted together with all its
            // contents.
            if (Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
            return Task.FromResult(0);
        }

        public Task<bool> DownloadAsync(Stream stream, string remoteFile, CancellationToken cancellationToken)
        {
            // FileMode.Open throws FileNotFoundException for a missing file, so this method either
            // returns true or throws. The caller's stream is left positioned at its end.
            using (var fs = new FileStream(Path.Combine(_path, remoteFile), FileMode.Open))
            {
                fs.CopyTo(stream);
                return Task.FromResult(true);
            }
        }

        public Task<bool> UploadAsync(Stream stream, string remoteFile, CancellationToken cancellationToken)
        {
            // FileMode.Create makes a new file or truncates an existing one before the stream is
            // copied in.
            using (var fs = new FileStream(Path.Combine(_path, remoteFile), FileMode.Create))
            {
                stream.CopyTo(fs);
                return Task.FromResult(true);
            }
        }
        #endregion
    }
}
