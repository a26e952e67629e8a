using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Sics.FirmwareUpdater
{
    /// <summary>
    /// Firmware archive of the SICS balances: each sub folder of the archive holds a version.xml
    /// (Name, Version, ReleaseDate, Remarks, HwId in this order) and the firmware as one ".mot"
    /// file of S-records, the lines <see cref="FirmwareUpdaterBase"/> sends.
    /// </summary>
    public class SicsFirmwareArchive : FirmwareArchive, ISharedExtension
    {
        private static readonly ILogger Logger = new Logger();

        public SicsFirmwareArchive(ICore core)
            : base(core)
        {
        }

        public override IEnumerable<IFirmware> Firmwares { get; protected set; } = new List<IFirmware>();

        /// <summary>
        /// A folder whose version.xml or firmware file is missing or unreadable is logged and
        /// skipped.
        /// </summary>
        public override async Task InitializeAsync(string identification, CancellationToken cancellationToken)
        {
            await base.InitializeAsync(identification, cancellationToken);

            var firmwares = new List<IFirmware>();
            foreach (string directory in Directory.EnumerateDirectories(ArchiveDirectory).OrderBy(d => d))
            {
                try
                {
                    var firmware = new Firmware
                    {
                        File = Directory.EnumerateFiles(directory, "*.mot").Single()
                    };

                    using (XmlReader reader = XmlReader.Create(Path.Combine(directory, "version.xml")))
                    {
                        if (ReadVersion(reader, firmware, identification))
                        {
                            firmwares.Add(firmware);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Error(directory + " " + e.Message);
                }
            }

            Firmwares = firmwares;
        }
    }
}
