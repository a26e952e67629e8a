/*
 * Adapts the shared maintenance-info reader to AxMxUmx balances. The inherited ReadDate and
 * WriteDate helpers handle two dates: XP0307 for the last service date and XP0346 for the next
 * battery change. XP0304 status commands for the serial number go through the SICS client kept
 * from the constructor.
 */
using PRIRONOR.Lars3.Sics;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
    public class BalanceMaintenanceInfo : PRIRONOR.Lars3.Balance.TigrisBalances.BalanceMaintenanceInfo
    {
        /// <summary>
        /// Held here so the XP0304 commands can be built directly; the date members go through the
        /// base helpers instead.
        /// </summary>
        private readonly ISicsClient _sicsClient;

        public BalanceMaintenanceInfo(ISicsClient sicsClient)
            : base(sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public override Task<DateTime?> GetLastServiceDate(CancellationToken cancellationToken)
        {
            return ReadDate("XP0307", cancellationToken);
        }

        public override Task SetLastServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XP0307", date, cancellationToken);
        }

        public Task GetSerialNumberAsync(String serialNumber, CancellationToken cancellationToken)
        {
            // Builds XP0304 with no argument and runs it as a status command; the returned task
            // carries no value.
            var command = new StatusCommand(_sicsClient, "XP0304");

            return command.ExecuteAsync(cancellationToken, true);
        }

        public Task SetSerialNumberAsync(String serialNumber, CancellationToken cancellationToken)
        {
            // Sends the serial number as the single XP0304 argument.
            var command = new StatusCommand(_sicsClient, "XP0304").AddArgument(serialNumber);

            return command.ExecuteAsync(cancellationToken, true);
        }

        public override Task<DateTime?> GetNextBatteryChangeDate(CancellationToken cancellationToken)
        {
            return ReadDate("XP0346", cancellationToken);
        }

        public override Task SetNextBatteryChangeDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XP0346", date, cancellationToken);
        }
    }
}
