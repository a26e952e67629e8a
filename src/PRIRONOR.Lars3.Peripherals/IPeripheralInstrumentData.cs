using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Peripherals
{
    /// <summary>
    /// Identity data of a peripheral instrument, read from and written to the device.
    /// </summary>
    public interface IPeripheralInstrumentData
    {
        /// <summary>
        /// Reads the instrument type.
        /// </summary>
        Task<string> GetInstrumentType(CancellationToken cancellationToken);

        /// <summary>
        /// Reads the software version.
        /// </summary>
        Task<string> GetSwVersion(CancellationToken cancellationToken);

        /// <summary>
        /// Reads the type definition number (TDNR).
        /// </summary>
        Task<string> GetTdnr(CancellationToken cancellationToken);

        /// <summary>
        /// Reads the serial number.
        /// </summary>
        Task<string> GetSerialNumberAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Writes the serial number.
        /// </summary>
        Task SetSerialNumberAsync(string serialNumber, CancellationToken cancellationToken);

        /// <summary>
        /// Restarts the instrument.
        /// </summary>
        Task RestartAsync(CancellationToken cancellationToken);
    }
}
