using System;
using System.IO;
using PRIRONOR.Lars3.Core.Properties;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// Local file store under the folder the device database client keeps for this program
    /// (application data, "PelnoTro\DSM\LARS III"); each partition is a folder below it.
    /// </summary>
    public class FileStore : IFileStore
    {
        private readonly string _basePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            @"PelnoTro\DSM\LARS III");

        public string GetBasePath(FileStorePartition partition)
        {
            switch (partition)
            {
                case FileStorePartition.Dsm:
                    return _basePath;
                case FileStorePartition.ServiceLibrary:
                    return Path.Combine(_basePath, "ServiceLibrary");
                case FileStorePartition.Records:
                    return Path.Combine(_basePath, "Records");
                default:
                    throw new ArgumentOutOfRangeException(nameof(partition));
            }
        }

        /// <summary>
        /// Reads a file given relative to the partition's folder; throws
        /// FileStoreFileNotFoundException when it does not exist and FileStoreException when it
        /// cannot be read.
        /// </summary>
        public string ReadAllText(FileStorePartition partition, string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));

            var path = Path.Combine(GetBasePath(partition), fileName);

            if (!File.Exists(path))
                throw new FileStoreFileNotFoundException(CoreText.FileStoreFileNotFoundExceptionFileDoesntExist + " " + path);

            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception exception)
            {
                throw new FileStoreException(CoreText.FileStoreExceptionCannotReadFile + " " + path, exception);
            }
        }
    }
}
