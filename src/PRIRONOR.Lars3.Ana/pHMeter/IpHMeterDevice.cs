using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Ana.pHMeter
{
    /// <summary>
    /// The connected pH meter: its identity and service data as last read by
    /// <see cref="UpdateContentAsync"/>, and the commands that change them. One instance is shared
    /// while the device is loaded.
    /// </summary>
    public interface IpHMeterDevice : IDevice, ISharedExtension
    {
        string BalanceModel { get; }

        string SerialNumber { get; }

        string ClusterID { get; }

        DateTime? LastServiceDate { get; }

        DateTime? NextServiceDate { get; }

        /// <summary>
        /// Null until <see cref="UpdateContentAsync"/> has run.
        /// </summary>
        pHMeterInstrumentInfo InstrumentInfo { get; }

        Task SetSerialNumberAsync(string serialNumber, CancellationToken cancellationToken);

        Task<DateTime?> GetLastServiceAsync(CancellationToken cancellationToken);

        Task<DateTime?> GetNextServiceAsync(CancellationToken cancellationToken);

        Task SetLastServiceDate(DateTime date, CancellationToken cancellationToken);

        Task SetNextServiceDate(DateTime date, CancellationToken cancellationToken);

        /// <summary>
        /// Reads model, serial number, instrument info, cluster id and the service dates.
        /// </summary>
        Task UpdateContentAsync(CancellationToken cancellationToken);
    }
}
