using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.FirmwareUpdate
{
    /// <summary>
    /// The firmwares at hand for the connected device.
    /// </summary>
    public interface IFirmwareArchive
    {
        /// <summary>
        /// Folder holding one sub folder per firmware; set by <see cref="InitializeAsync"/>.
        /// </summary>
        string ArchiveDirectory { get; }

        /// <summary>
        /// The firmwares found by the last <see cref="InitializeAsync"/>.
        /// </summary>
        IEnumerable<IFirmware> Firmwares { get; }

        /// <summary>
        /// Reads the archive; with an identification only the firmwares for that hardware are
        /// listed, without one all of them.
        /// </summary>
        Task InitializeAsync(string identification, CancellationToken cancellationToken);
    }
}
