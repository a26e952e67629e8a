using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The service data a balance keeps: service dates, battery change, technician and provider.
    /// </summary>
    public interface IBalanceMaintenanceInfo
    {
        /// <summary>
        /// Null when the balance has no last service date set.
        /// </summary>
        Task<DateTime?> GetLastServiceDate(CancellationToken cancellationToken);

        Task SetLastServiceDate(DateTime date, CancellationToken cancellationToken);

        /// <summary>
        /// Null when the balance has no next service date set.
        /// </summary>
        Task<DateTime?> GetNextServiceDate(CancellationToken cancellationToken);

        Task SetNextServiceDate(DateTime date, CancellationToken cancellationToken);

        /// <summary>
        /// Null when the balance has no battery change date set.
        /// </summary>
        Task<DateTime?> GetNextBatteryChangeDate(CancellationToken cancellationToken);

        Task SetNextBatteryChangeDate(DateTime date, CancellationToken cancellationToken);

        Task<string> GetServiceTechnicianName(CancellationToken cancellationToken);

        Task SetServiceTechnicianName(string name, CancellationToken cancellationToken);

        /// <summary>
        /// The lines of the service provider address.
        /// </summary>
        Task<string[]> GetServiceProviderAddress(CancellationToken cancellationToken);

        Task SetServiceProviderAddress(string[] address, CancellationToken cancellationToken);
    }
}
