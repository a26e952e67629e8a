using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Service data kept in the balance: last and next service date (XM1001, XM1002), next
    /// battery change (XM1003), technician name (XM1013) and the lines of the service provider
    /// address (XM1014). Dates go as "dd MM yyyy".
    /// </summary>
    public class BalanceMaintenanceInfo : IBalanceMaintenanceInfo, ISharedExtension
    {
        /// <summary>
        /// Number of lines of the service provider address.
        /// </summary>
        public const int ServiceProviderAddressLines = 8;

        private readonly ISicsClient _sicsClient;

        public BalanceMaintenanceInfo(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// Null when the balance holds no last service date.
        /// </summary>
        public virtual Task<DateTime?> GetLastServiceDate(CancellationToken cancellationToken)
        {
            return ReadDate("XM1001", cancellationToken);
        }

        public virtual Task SetLastServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XM1001", date, cancellationToken);
        }

        /// <summary>
        /// Null when the balance holds no next service date.
        /// </summary>
        public virtual Task<DateTime?> GetNextServiceDate(CancellationToken cancellationToken)
        {
            return ReadDate("XM1002", cancellationToken);
        }

        public virtual Task SetNextServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XM1002", date, cancellationToken);
        }

        /// <summary>
        /// Null when the balance holds no battery change date.
        /// </summary>
        public virtual Task<DateTime?> GetNextBatteryChangeDate(CancellationToken cancellationToken)
        {
            return ReadDate("XM1003", cancellationToken);
        }

        public virtual Task SetNextBatteryChangeDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XM1003", date, cancellationToken);
        }

        public Task<string> GetServiceTechnicianName(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(_sicsClient, "XM1013").ExecuteAsync(cancellationToken);
        }

        public Task SetServiceTechnicianName(string name, CancellationToken cancellationToken)
        {
            return new StatusCommand(_sicsClient, "XM1013").AddArgument(name ?? string.Empty).ExecuteAsync(cancellationToken);
        }

        public virtual async Task<string[]> GetServiceProviderAddress(CancellationToken cancellationToken)
        {
            var address = new string[ServiceProviderAddressLines];
            await new ListReadCommand(_sicsClient, data =>
            {
                int line;
                if (data.Count != 3 || !int.TryParse(data[1], out line) || line < 0 || line >= address.Length)
                {
                    throw new ResponseParsingException();
                }

                address[line] = data[2];
            }, "XM1014").ExecuteAsync(cancellationToken);

            return address;
        }

        public virtual async Task SetServiceProviderAddress(string[] address, CancellationToken cancellationToken)
        {
            for (int line = 0; line < address.Length; line++)
            {
                await new StatusCommand(_sicsClient, "XM1014").AddArgument(line).AddArgument(address[line] ?? string.Empty).ExecuteAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Writes a date as day, month and year.
        /// </summary>
        protected Task WriteDate(string command, DateTime date, CancellationToken cancellationToken)
        {
            return new StatusCommand(_sicsClient, command)
                .AddArgumentNoQuotes(date.ToString(" dd MM yyyy", CultureInfo.InvariantCulture))
                .ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Reads a date written as day, month and year; all zero means no date.
        /// </summary>
        protected Task<DateTime?> ReadDate(string command, CancellationToken cancellationToken)
        {
            return new SingleReadCommand<DateTime?>(_sicsClient, data =>
            {
                int day, month, year;
                if (data.Count != 4 || !int.TryParse(data[1], out day) || !int.TryParse(data[2], out month) || !int.TryParse(data[3], out year))
                {
                    throw new ResponseParsingException();
                }

                if (day == 0 && month == 0 && year == 0)
                {
                    return null;
                }

                return new DateTime(year, month, day);
            }, command).ExecuteAsync(cancellationToken);
        }
    }
}
