/*
 * Builds the list of firmware images offered for a balance from an archive directory that holds
 * one subdirectory per image. After the base initialisation, each subdirectory must hold exactly
 * one .mot file and a version.xml. The XML fills the image's name, version, release date and
 * remarks, and its HwId decides whether the image is kept. Each call replaces the whole list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.FirmwareUpdate;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    public class MotorolaSFirmwareArchive : FirmwareArchive, ISharedExtension
    {
        public MotorolaSFirmwareArchive(ICore core) : base(core)
        {
        }

        public override IEnumerable<IFirmware> Firmwares { get; protected set; }

        public override async Task InitializeAsync(string identification, CancellationToken cancellationToken)
        {
            await base.InitializeAsync(identification, cancellationToken);

            var firmwares = new List<IFirmware>();
            foreach (var directory in Directory.EnumerateDirectories(ArchiveDirectory))
            {
                // Single throws when a subdirectory has no .mot file or more than one. That ends
                // the initialisation and leaves Firmwares as it was.
                var firmware = new Firmware
                {
                    File = Directory.EnumerateFiles(directory).Single(file => file.EndsWith(".mot"))
                };

                using (var stringReader = new StringReader(File.ReadAllText(Path.Combine(directory, "version.xml"))))
                {
                    using (XmlReader reader = XmlReader.Create(stringReader))
                    {
                        // The reader only moves forward, so version.xml must list these elements
                        // in this order. ReleaseDate must be written in XML dateTime form for
                        // ReadElementContentAsDateTime to accept it.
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
                        //when hardware identification is not set all firmwares are returned.
                        //In all other cases only matching firmwares are returned.
                        if (string.IsNullOrEmpty(identification) || identification == reader.ReadElementContentAsString())
                        {
                            firmwares.Add(firmware);
                        }
                    }
                }
            }
            Firmwares = firmwares;
        }
    }
}
