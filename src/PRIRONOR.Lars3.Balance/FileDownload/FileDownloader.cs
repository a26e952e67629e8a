/*
 * Fetches the latest file for a type and key from the file service and stores it in a per-type
 * subfolder under the application data directory. It can later find that file again by name
 * prefix. Each FileType maps to a subfolder and, for downloads, to a device and organization code
 * sent to the service. The fetched content is decrypted by the ARM service, Base64-decoded to
 * UTF-8 text, re-encrypted by the same service and written as ASCII. GetDownloadedFile and
 * DownloadAsync hold separate copies of the folder mapping, so the two switches must stay in step.
 */
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.DSM.PsdFile.V1;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.FileDownload
{
    public class FileDownloader : IUniqueExtension
    {
        private readonly IPsdFileService _fileService;
        private readonly IArmService _armService;
        /// <summary>
        /// Downloads go under the roaming application data folder, in one subfolder per file type.
        /// </summary>
        private readonly string _basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Synerex Alnolor\\LARS III\\Data");

        public FileDownloader(IPsdFileService fileService, IArmService armService)
        {
            _fileService = fileService;
            _armService = armService;
        }

        public string GetDownloadedFile(FileType fileType, string fileKey)
        {
            string path;

            switch (fileType)
            {
                case FileType.CellDataFile:
                    path = Path.Combine(_basePath, "CellData");
                    break;
                case FileType.AnalogPcbDataFile:
                    path = Path.Combine(_basePath, "AnalogPCBAC");
                    break;
                case FileType.DeviceConfigurationFile:
                    path = Path.Combine(_basePath, "ProductConditionFiles");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Returns the first file whose name begins with fileKey, or null when there is none.
            // Directory.EnumerateFiles throws if the subfolder does not exist yet, and its order
            // is not guaranteed, so several matches give no fixed winner.
            return Directory.EnumerateFiles(path).FirstOrDefault(file => file != null && Path.GetFileName(file).StartsWith(fileKey));
        }

        public async Task DownloadAsync(FileType fileType, string fileKey)
        {
            if (!Directory.Exists(_basePath))
            {
                Directory.CreateDirectory(_basePath);
            }

            byte deviceType;
            byte organizationType;
            string path;

            // An unknown file type throws here, after the base folder exists but before any
            // subfolder or service call.
            switch (fileType)
            {
                case FileType.CellDataFile:
                    deviceType = 4;
                    organizationType = 3;
                    path = Path.Combine(_basePath, "CellData");
                    break;
                case FileType.AnalogPcbDataFile:
                    deviceType = 1;
                    organizationType = 3;
                    path = Path.Combine(_basePath, "AnalogPCBAC");
                    break;
                case FileType.DeviceConfigurationFile:
                    deviceType = 2;
                    organizationType = 2;
                    path = Path.Combine(_basePath, "ProductConditionFiles");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var psdFile = await _fileService.GetLatestPsdFileAsync(fileKey, organizationType, deviceType);

            // A null result from the service is reported as FileNotFoundException rather than as
            // an empty file.
            if (psdFile == null)
            {
                throw new FileNotFoundException();
            }

            // The stored payload is encrypted Base64. Decrypting yields Base64 text, and decoding
            // gives UTF-8 bytes that become the plain content to re-encrypt.
            var fileData = Convert.FromBase64String(_armService.Decrypt(psdFile.FileData));

            var decryptedFileData = System.Text.Encoding.UTF8.GetString(fileData);

            var encryptedFileData = _armService.Encrypt(decryptedFileData);

            // The trailing separator makes the prefix check stop at a folder boundary. For
            // example, …\CellData\ does not accept a path under …\CellDataOld\, and a FileName
            // containing ".." that resolves outside the folder is rejected.
            var targetFolder = Path.GetFullPath(path);
            if (!targetFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                targetFolder += Path.DirectorySeparatorChar;
            }

            var targetFile = Path.GetFullPath(Path.Combine(targetFolder, psdFile.FileName));
            if (!targetFile.StartsWith(targetFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("The file name does not denote a file inside the download folder.");
            }

            // WriteAllText replaces any existing file with the same name.
            File.WriteAllText(targetFile, encryptedFileData, System.Text.Encoding.ASCII);
        }

    }
}
