using System;

namespace PRIRONOR.Lars3.FirmwareUpdate
{
    /// <summary>
    /// One firmware of the firmware archive, as its version.xml describes it.
    /// </summary>
    public interface IFirmware
    {
        string Name { get; }

        string Version { get; }

        DateTime ReleaseDate { get; }

        string Remarks { get; }

        /// <summary>
        /// Full path of the file that is sent to the device.
        /// </summary>
        string File { get; }
    }
}
