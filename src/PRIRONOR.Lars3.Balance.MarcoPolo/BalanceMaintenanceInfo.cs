/*
 * Overrides service-maintenance reads and writes for this device family with SICS commands on the
 * shared client. The service provider address is exchanged one line at a time through XM1014.
 * Setting the next service date first puts the balance into weighing mode through the supplied
 * IBalance, writes XM1002, and then sends PWR 0 followed by PWR 1. The IBalance reference is used
 * only for that mode check and switch.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    public class BalanceMaintenanceInfo : Sics.Balance.BalanceMaintenanceInfo
    {
        private readonly ISicsClient _sicsClient;
        private IBalance _balance;

        public BalanceMaintenanceInfo(ISicsClient sicsClient, IBalance balance) : base(sicsClient)
        {
            _sicsClient = sicsClient;
            _balance = balance;
        }

        public override async Task<string[]> GetServiceProviderAddress(CancellationToken cancellationToken)
        {
            // Eight fixed slots; each XM1014 reply line places data[2] at the slot given by
            // data[1], so slots that are not returned stay null and a slot number of 8 or more
            // throws IndexOutOfRangeException.
            string[] address = new string[8];
            await new ListReadCommand(_sicsClient, data =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }
                address[int.Parse(data[1])] = data[2];
            },"XM1014").ExecuteAsync(cancellationToken);

            return address;
        }

        public override async Task SetNextServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            // Waits for the device to report ready after switching, before the date is written.
            if (await _balance.GetBalanceModeAsync(cancellationToken) != BalanceMode.Weighing)
                await _balance.SetBalanceModeAsync(BalanceMode.Weighing, cancellationToken, true);

            await WriteDate("XM1002", date, cancellationToken);
            // In order to take XM1002 into use we need to perform a software restart

            var command = new StatusCommand(_sicsClient, "PWR")
            {
                TimeoutMs = 5000
            };
            // PWR 0 is sent first with a 5000 ms timeout.
            await command.AddArgument(0)
                         .ExecuteAsync(cancellationToken);

            // PWR 1 then follows with a 20000 ms timeout and its own array of extra identifiers,
            // and the method returns only once it completes.
            var waiter = new StatusCommand(_sicsClient, "PWR", new[] { "I4", "SYNEREX" })
            {
                TimeoutMs = 20000
            };
            await waiter.AddArgument(1)
                        .ExecuteAsync(cancellationToken);
        }

        public override async Task SetServiceProviderAddress(string[] address, CancellationToken cancellationToken)
        {
            // One XM1014 write per element, using its position as the slot; the array length
            // decides how many slots are written, with no limit of eight enforced here.
            int index = 0;
            foreach (var s in address)
            {
                await new StatusCommand(_sicsClient, "XM1014").AddArgument(index).AddArgument(s).ExecuteAsync(cancellationToken);
                index++;
            }
        }

    }
}
