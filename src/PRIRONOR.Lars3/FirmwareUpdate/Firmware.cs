using System;

namespace PRIRONOR.Lars3.FirmwareUpdate
{
    /// <summary>
    /// A firmware as the archives fill it in while reading a firmware directory.
    /// </summary>
    public class Firmware : IFirmware
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public DateTime ReleaseDate { get; set; }

        public string Remarks { get; set; }

        public string File { get; set; }

        public override string ToString()
        {
            return Name + " " + Version;
        }
    }
}
