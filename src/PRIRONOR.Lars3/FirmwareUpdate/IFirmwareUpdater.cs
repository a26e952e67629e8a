using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.FirmwareUpdate
{
    /// <summary>
    /// Sends a firmware to the connected device. <see cref="ProceedAsync"/> runs the next step of
    /// the update (identification, entering the update mode, the transfer); PropertyChanged
    /// tells of every new <see cref="State"/> and <see cref="Progress"/>.
    /// </summary>
    public interface IFirmwareUpdater : INotifyPropertyChanged
    {
        FirmwareUpdaterState State { get; }

        /// <summary>
        /// Hardware identification read from the device; null until it is read.
        /// </summary>
        string Identification { get; }

        /// <summary>
        /// The firmware to send; the update starts only once it is set.
        /// </summary>
        IFirmware Firmware { get; set; }

        /// <summary>
        /// The interface (serial port) the update uses, where it needs one.
        /// </summary>
        string InterfaceName { get; set; }

        IEnumerable<string> AvailableInterfaceNames { get; }

        bool UpdateModeEntered { get; }

        /// <summary>
        /// Part of the firmware sent, in percent.
        /// </summary>
        int Progress { get; }

        Task ProceedAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Starts the sequence again from <see cref="FirmwareUpdaterState.NotStarted"/>.
        /// </summary>
        Task Reset(CancellationToken cancellationToken);

        Task EnterUpdateModeAsync(CancellationToken cancellationToken);

        Task UpdateAsync(CancellationToken cancellationToken);
    }
}
