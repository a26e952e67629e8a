/*
 * Builds the list of firmware packages in the archive directory after base initialization has run.
 * Each subdirectory counts as one package: its DFUUTIL.ini path becomes the firmware file, and its
 * version.xml supplies name, version, release date, remarks and hardware id, read in that order. A
 * package is kept only when no identification is given or when the identification equals its HwId.
 * A version.xml that fails to parse is logged and skipped, and Firmwares is replaced by the
 * collected list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    public class DfuFirmwareArchive : FirmwareArchive, ISharedExtension
    {
        public DfuFirmwareArchive(ICore core) : base(core)
        {
        }

        public override IEnumerable<IFirmware> Firmwares { get; protected set; }

        public override async Task InitializeAsync(string identification, CancellationToken cancellationToken)
        {
            // Runs before the scan below, which enumerates ArchiveDirectory.
            await base.InitializeAsync(identification, cancellationToken);
            List<IFirmware> firmwares = new List<IFirmware>();
            foreach (var archiveDir in Directory.EnumerateDirectories(ArchiveDirectory))
            {
                Firmware firmware = new Firmware
                {
                    File = Path.Combine(archiveDir, "DFUUTIL.ini")
                };

                string versionFile = Path.Combine(archiveDir, "version.xml");

                // The file is read outside the try, so a missing or unreadable version.xml ends
                // the whole initialization instead of skipping only that directory.
                using (var reader = new StringReader(File.ReadAllText(versionFile)))
                using (XmlReader xml = XmlReader.Create(reader))
                {
                    try
                    {
                        // ReadToFollowing only moves forward, so the elements are found only in
                        // the order Name, Version, ReleaseDate, Remarks, HwId; a date that is not
                        // in xs:dateTime form makes ReadElementContentAsDateTime throw into the
                        // catch.
                        xml.MoveToContent();
                        xml.ReadToFollowing("Name");
                        firmware.Name = xml.ReadElementContentAsString();

                        xml.ReadToFollowing("Version");
                        firmware.Version = xml.ReadElementContentAsString();

                        xml.ReadToFollowing("ReleaseDate");
                        firmware.ReleaseDate = xml.ReadElementContentAsDateTime();

                        xml.ReadToFollowing("Remarks");
                        firmware.Remarks = xml.ReadElementContentAsString();

                        xml.ReadToFollowing("HwId");
                        // The comparison is exact and case-sensitive; a null or empty
                        // identification accepts every package.
                        if (string.IsNullOrEmpty(identification) || identification == xml.ReadElementContentAsString())
                        {
                            firmwares.Add(firmware);
                        }
                    }
                    catch (Exception e)
                    {
                        var logger = new Logger();
                        logger.Error(versionFile + " " + e.Message);
                        // Skips only this directory; packages already added stay in the list.
                        continue;
                    }
                }
            }
            // Assigned only after the loop completes, so an exception during the scan leaves the
            // previous Firmwares value unchanged.
            Firmwares = firmwares;
        }
    }
}
