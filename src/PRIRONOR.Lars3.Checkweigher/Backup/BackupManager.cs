/*
 * Creates, restores and lists zipped backups of the scale files. Each backup follows one pipeline:
 * the files are put into a fresh folder under LocalDirectory, metadata.xml is added, the folder is
 * replaced by a .zip archive, and the archive is queued on _armService together with a service
 * event. The event's File path is later read back by GetAllDsmBackups to find the local archive,
 * and it is used by DownloadBackup to request the file. The restore methods reverse the packing:
 * they unpack to a sibling folder, drop metadata.xml, deliver the files and then remove the
 * unpacked folder.
 */
using PRIRONOR.Lars3.Checkweigher.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// Service that stores backups of the scale files locally and in the DSM storage, and restores them.
    /// </summary>
    public class BackupManager : IBackupManager, ISharedExtension
    {
        /// <summary>
        /// Root folder of every local backup, under the roaming application data folder; both
        /// folders and archives are named from the serial number and creation time.
        /// </summary>
        private static readonly string LocalDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"PelnoTro\DSM\LARS III", "Backups");
        private const string ArchiveFileExtension = ".zip";
        private const string MetaDataFileName = "metadata.xml";
        /// <summary>
        /// Event name written by UploadToDsm and matched exactly by GetAllDsmBackups; changing it
        /// hides older backups from the list.
        /// </summary>
        private const string BackupEventName = "LARS: Backup";

        private readonly ICore _core;
        private readonly IRemoteFileStore _fileStore;
        private readonly IArmService _armService;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupManager"/> class.
        /// </summary>
        public BackupManager(ICore core, IRemoteFileStore fileStore, IArmService armService)
        {
            _core = core;
            _fileStore = fileStore;
            _armService = armService;
        }

        /// <summary>
        /// Creates a backup by transferring the files from the scale and storing them in the DSM storage as well as locally.
        /// </summary>
        /// <param name="type">Type of backup, e.g. as found or as left.</param>
        /// <param name="remarks">User given remarks for the backup.</param>
        /// <param name="cancellationToken">Token to use for cancelling the operation.</param>
        public async Task CreateBackup(BackupType type, string remarks, CancellationToken cancellationToken)
        {
            // The cast throws InvalidCastException if the core holds a connection of any other
            // type, before the client is created.
            var connection = (CheckweigherConnection)_core.Connection;
            // The remote folder depends on the backup type, and the matching Create...FilesAsync
            // call below fills that folder.
            var remote = type == BackupType.AsFound ? @"LarsIII\AsFound" : @"LarsIII\AsLeft";
            using (var client = _fileStore.CreateClient())
            {
                // connect to the scale.
                await client.ConnectAsync(cancellationToken);

                // trigger the file creation.
                try
                {
                    // Clearing the remote folder first means the folder read below holds what the
                    // following create call produced, and no files left from an earlier run.
                    await client.DeleteDirectoryAsync(remote, cancellationToken);
                }
                catch
                {
                    // no problem, the directory may not exist on this scale
                }
                if (type == BackupType.AsFound)
                {
                    await connection.CreateAsFoundFilesAsync(cancellationToken);
                }
                else
                {
                    await connection.CreateAsLeftFilesAsync(cancellationToken);
                }

                // download the files for one particular timestamp
                DateTime created = await client.GetModifiedTimeAsync(remote, cancellationToken);
                // A backup taken again at the same timestamp replaces the earlier local folder
                // instead of merging into it.
                string backupDirectory = Path.Combine(LocalDirectory, CreateBackupName(created));
                if (Directory.Exists(backupDirectory))
                {
                    Directory.Delete(backupDirectory, true);
                }
                Directory.CreateDirectory(backupDirectory);
                // Disconnecting comes before packing, so the scale connection is held only for the
                // transfer.
                await client.DownloadDirectoryAsync(backupDirectory, remote, cancellationToken);

                // disconnect
                await client.DisconnectAsync(cancellationToken);

                // metadata
                this.CreateMetaData(backupDirectory, created, remarks);

                // zip files
                string archive = await ZipDirectory(backupDirectory, cancellationToken);

                // add to DSM
                await UploadToDsm(archive, created);
            }
        }

        /// <inheritdoc/>
        public async Task CreateBackup(IBackup backup, CancellationToken cancellationToken)
        {
            using (var client = _fileStore.CreateClient())
            {
                await client.ConnectAsync(cancellationToken);

                // Same pipeline as the typed overload, but it copies an existing remote folder
                // named by the backup and triggers no file creation on the scale.
                string backupDirectory = Path.Combine(LocalDirectory, CreateBackupName(backup.Created));
                if (Directory.Exists(backupDirectory))
                {
                    Directory.Delete(backupDirectory, true);
                }
                Directory.CreateDirectory(backupDirectory);
                await client.DownloadDirectoryAsync(backupDirectory, backup.Directory, cancellationToken);

                // disconnect
                await client.DisconnectAsync(cancellationToken);

                // metadata
                CreateMetaData(backupDirectory, backup.Created, backup.Remarks);

                // zip files
                string archive = await ZipDirectory(backupDirectory, cancellationToken);

                // add to DSM
                await UploadToDsm(archive, backup.Created);
            }
        }

        /// <summary>
        /// Builds "&lt;serial&gt;-&lt;time&gt;" with a 24-hour clock when the culture's long time
        /// pattern uses 'H'. For example, a time of 14:05:09 ends in -14-05-09 with HH and in
        /// -02-05-09 with hh. The same text names the folder, the archive and the DSM file.
        /// </summary>
        private string CreateBackupName(DateTime created)
        {
            string format = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

            // if the long time pattern contains 'H' somewhere this culture is using 24-hour format, otherwise use a 12-hour format.
            format = format.Contains("H") ? "yyyy-MM-dd-HH-mm-ss" : "yyyy-MM-dd-hh-mm-ss";
            return _core.Context.DsmDevice.SerialNumber + "-" + created.ToString(format);
        }

        /// <summary>
        /// Writes the XML by hand, line by line. Remarks are passed through SecurityElement.Escape
        /// so that characters such as &lt; or &amp; keep the document readable by GetRemarks.
        /// </summary>
        private void CreateMetaData(string path, DateTime created, string remarks)
        {
            using (StreamWriter metaData = File.CreateText(Path.Combine(path, MetaDataFileName)))
            {
                metaData.WriteLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
                metaData.WriteLine("<Backup>");

                // ensure that we are using the right datetime format here, in which some cultures don't use leading zeros for the minute order.
                CultureInfo.CurrentCulture.ClearCachedData();
                string format = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                metaData.WriteLine(format.Contains("H") ? string.Format("  <Created>{0:yyyy-MM-dd-HH-mm-ss}</Created>", created) : string.Format("  <Created>{0:yyyy-MM-dd-hh-mm-ss}</Created>", created));

                metaData.WriteLine("  <SerialNumber>" + _core.Context.DsmDevice.SerialNumber + "</SerialNumber>");
                metaData.WriteLine("  <TechnicianId>" + _core.Session.User.TechnicianId + "</TechnicianId>");
                metaData.WriteLine("  <Remarks>" + SecurityElement.Escape(remarks) + "</Remarks>");
                metaData.WriteLine("</Backup>");
            }
        }

        /// <summary>
        /// Runs on the thread pool and returns "&lt;path&gt;.zip". The token only prevents the work
        /// from starting; it does not stop a zip in progress.
        /// </summary>
        private static Task<string> ZipDirectory(string path, CancellationToken cancellationToken)
        {
            return Task.Run(
                () =>
                {
                    string archive = path + ArchiveFileExtension;
                    // ZipFile.CreateFromDirectory throws if the target archive exists, so an older
                    // archive of the same name is removed first.
                    if (File.Exists(archive))
                    {
                        File.Delete(archive);
                    }
                    ZipFile.CreateFromDirectory(path, archive);
                    // The source folder is removed once zipped, so only the archive remains
                    // locally.
                    Directory.Delete(path, true);
                    return archive;
                },
                cancellationToken);
        }

        private async Task UploadToDsm(string file, DateTime timeStamp)
        {
            // Only the archive's file name is kept, so the event's File becomes
            // Lars3\Backups\<name>.zip. DownloadBackup later strips the six-character "Lars3\"
            // prefix from this path.
            string targetFileName = @"Backups\" + Path.GetFileName(file);
            var backupArchive = new ServiceEvent
            {
                CustomerId = _core.Context.DsmDevice.DsmCustomer.Id,
                DocumentLocation = string.Empty,
                EventName = BackupEventName,
                File = @"Lars3\" + targetFileName,
                Result = true,
                SerialNumber = _core.Context.DsmDevice.SerialNumber,
                TechnicianId = _core.Session.User.TechnicianId,
                TimeStamp = timeStamp
            };

            // add file that needs to be uploaded
            await _armService.AddFileToUploadQueueAsync(ServiceTools.Lars3, file, "Backups");

            // add service event that will be uploaded to ARM
            await _armService.AddServiceEventAsync(backupArchive.CustomerId, backupArchive.SerialNumber, backupArchive, true);
        }

        /// <inheritdoc />
        public async Task RestoreToDevice(string archive, CancellationToken cancellationToken)
        {
            // A path ending in ".zip" is unpacked to a folder of the same name without the
            // extension. Any other path is taken as a folder and uploaded as it is, and it is
            // never deleted afterwards.
            bool isArchive = archive.EndsWith(ArchiveFileExtension);
            string folder;
            if (isArchive)
            {
                folder = archive.Substring(0, archive.Length - ArchiveFileExtension.Length);
                // ZipFile.ExtractToDirectory throws when a file it writes already exists, so a
                // leftover unpacked folder is removed first.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                ZipFile.ExtractToDirectory(archive, folder);
                // metadata.xml is added by CreateMetaData and is not a scale file, so it is kept
                // out of the restored set.
                File.Delete(Path.Combine(folder, MetaDataFileName));
            }
            else
            {
                folder = archive;
            }

            using (var client = _fileStore.CreateClient())
            {
                await client.ConnectAsync(cancellationToken);
                await client.UploadDirectoryAsync(folder, "DBbackup/FIFO_C", cancellationToken);
                await client.DisconnectAsync(cancellationToken);
            }

            // clean up unpacked folder if archive.
            if (isArchive && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <inheritdoc />
        public void RestoreToDirectory(string archive, string directory)
        {
            // Same unpack and clean-up rules as RestoreToDevice, but the files are copied into a
            // local directory and the work is synchronous.
            bool isArchive = archive.EndsWith(ArchiveFileExtension);

            string folder;
            if (isArchive)
            {
                folder = archive.Substring(0, archive.Length - ArchiveFileExtension.Length);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                ZipFile.ExtractToDirectory(archive, folder);
                File.Delete(Path.Combine(folder, MetaDataFileName));
            }
            else
            {
                folder = archive;
            }

            FileHelper.CopyDirectoryRecursively(folder, directory);

            // clean up unpacked folder if archive.
            if (isArchive && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Packs an already local backup folder: it is copied under the standard name and then goes
        /// through the same metadata, zip and upload steps. Copying rather than moving leaves
        /// backup.Directory untouched.
        /// </summary>
        public async Task ImportBackup(IBackup backup, CancellationToken cancellationToken)
        {
            string backupDirectory = Path.Combine(LocalDirectory, CreateBackupName(backup.Created));
            await Task.Run(
                () =>
                {
                    if (Directory.Exists(backupDirectory))
                    {
                        Directory.Delete(backupDirectory, true);
                    }

                    FileHelper.CopyDirectoryRecursively(backup.Directory, backupDirectory);
                },
                cancellationToken);

            // metadata
            CreateMetaData(backupDirectory, backup.Created, backup.Remarks);

            // zip files
            string archive = await ZipDirectory(backupDirectory, cancellationToken);

            // add to DSM
            await UploadToDsm(archive, backup.Created);
        }

        /// <inheritdoc />
        public async Task<IList<RestoreItem>> GetAllDsmBackups(CancellationToken cancellationToken)
        {
            try
            {
                var backups = new List<RestoreItem>();
                // Every service event of this customer and serial number is fetched, and the loop
                // keeps only backup events.
                ServiceEvent[] events = await _armService.GetAllServiceEventsAsync(_core.Context.DsmDevice.DsmCustomer.Id, _core.Context.DsmDevice.SerialNumber);
                foreach (ServiceEvent ev in events.Reverse()) // reverse will order by timestamp descending.
                {
                    if (ev.EventName != BackupEventName)
                    {
                        continue;
                    }

                    var restoreItem = new RestoreItem { Created = ev.TimeStamp, DsmFile = ev.File };
                    // The local file name must match the archive name that CreateBackup produced,
                    // or the backup is reported as not downloaded. The DSM path uses backslashes on
                    // every system.
                    string file = Path.Combine(LocalDirectory, Path.GetFileName(ev.File.Replace('\\', Path.DirectorySeparatorChar)));
                    restoreItem.LocalFile = file;
                    restoreItem.IsDownloaded = File.Exists(file);
                    restoreItem.Remarks = await GetRemarks(file);
                    backups.Add(restoreItem);
                }

                // An EndpointNotFoundException from any step is turned into DsmNoServiceException;
                // other exceptions pass through unchanged.
                return backups;
            }
            catch (EndpointNotFoundException ex)
            {
                throw new DsmNoServiceException(ex);
            }
        }

        /// <summary>
        /// Reads the Remarks element from the archive's metadata.xml. The fallback text is returned
        /// when the archive is missing, has no metadata entry, or has no Remarks element.
        /// </summary>
        private async Task<string> GetRemarks(string file)
        {
            if (File.Exists(file))
            {
                using (ZipArchive archive = ZipFile.OpenRead(file))
                {
                    ZipArchiveEntry metaData = archive.GetEntry(MetaDataFileName);
                    if (metaData != null)
                    {
                        Stream m = metaData.Open();

                        // enable async for XmlReader to read this from a stream asynchronously.
                        var settings = new XmlReaderSettings { Async = true };

                        using (XmlReader reader = XmlReader.Create(m, settings))
                        {
                            await reader.MoveToContentAsync();
                            if (reader.ReadToFollowing("Remarks"))
                            {
                                // ReadElementContentAsString undoes the escaping applied in
                                // CreateMetaData.
                                return await reader.ReadElementContentAsStringAsync();
                            }
                        }
                    }
                }
            }

            return CheckweigherText.RemarksNotAvailable;
        }

        /// <summary>
        /// Marks the item as downloading, asks _armService for the file, then polls for the local
        /// archive to appear. The finally block clears IsDownloading on every exit path.
        /// </summary>
        public async Task DownloadBackup(RestoreItem item, CancellationToken cancellationToken)
        {
            item.IsDownloading = true;
            try
            {
                // first trigger the download because this may take a long time.
                if (!await _armService.DownloadSpecificFileAsync(ServiceTools.Lars3, item.DsmFile.Substring(6), item.DsmFile.Substring(6)))
                {
                    // A false result from the download request is raised as
                    // InvalidOperationException, and IsDownloaded keeps its old value.
                    throw new InvalidOperationException();
                }

                int timeoutCounter = 0;
                while (!File.Exists(item.LocalFile))
                {
                    // The counter is checked before it is incremented, so the timeout fires after
                    // 121 waits of 500 ms, about 60.5 seconds, if the file never shows up.
                    if (timeoutCounter++ > 120) // 1 minute timeout
                    {
                        item.IsDownloading = false;
                        item.IsDownloaded = false;
                        throw new TimeoutException();
                    }

                    await Task.Delay(500);
                }

                item.IsDownloaded = true;

                // after successful downloading, the remarks can be loaded.
                item.Remarks = await GetRemarks(item.LocalFile);
            }
            catch (EndpointNotFoundException ex)
            {
                throw new DsmNoServiceException(ex);
            }
            finally
            {
                item.IsDownloading = false;
            }
        }
    }
}
