using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace PRIRONOR.Lars3.FirmwareUpdate
{
    /// <summary>
    /// Base of the firmware archives: the archive of a device family is the folder
    /// ServiceLibrary\Firmware\&lt;device info name&gt; of the local file store. The derived archives
    /// read the firmware folders in it.
    /// </summary>
    public abstract class FirmwareArchive : IFirmwareArchive
    {
        protected FirmwareArchive(ICore core)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            Core = core;
        }

        protected ICore Core { get; }

        public string ArchiveDirectory { get; protected set; }

        public abstract IEnumerable<IFirmware> Firmwares { get; protected set; }

        /// <summary>
        /// Sets <see cref="ArchiveDirectory"/> for the loaded device and creates the folder when it
        /// does not exist yet, so an empty archive lists no firmware.
        /// </summary>
        public virtual Task InitializeAsync(string identification, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            ArchiveDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"PelnoTro\DSM\LARS III", "ServiceLibrary", "Firmware",
                Core.Context?.DeviceInfo?.Name ?? string.Empty);
            Directory.CreateDirectory(ArchiveDirectory);

            return Task.FromResult(0);
        }

        /// <summary>
        /// Reads the version.xml of a firmware folder into <paramref name="firmware"/>.
        /// ReadToFollowing only moves forward, so version.xml must list Name, Version, ReleaseDate,
        /// Remarks and HwId in that order; ReleaseDate must be an XML date-time. Returns whether the
        /// firmware fits: when the hardware identification is not set every firmware fits,
        /// otherwise only one whose HwId matches it exactly.
        /// </summary>
        protected static bool ReadVersion(XmlReader reader, Firmware firmware, string identification)
        {
            reader.MoveToContent();
            reader.ReadToFollowing("Name");
            firmware.Name = reader.ReadElementContentAsString();
            reader.ReadToFollowing("Version");
            firmware.Version = reader.ReadElementContentAsString();
            reader.ReadToFollowing("ReleaseDate");
            firmware.ReleaseDate = reader.ReadElementContentAsDateTime();
            reader.ReadToFollowing("Remarks");
            firmware.Remarks = reader.ReadElementContentAsString();
            reader.ReadToFollowing("HwId");
            return string.IsNullOrEmpty(identification) || identification == reader.ReadElementContentAsString();
        }
    }
}
