/*
 * Writes the next service date for Juno balances, which first requires the balance to be in
 * InTennsMode.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    using System;
    using Sics.Balance;
    using Sics;
    using System.Threading;
    using System.Threading.Tasks;

    public class JunoBalanceMaintenanceInfo : BalanceMaintenanceInfo
    {
        private IBalance _balance;

        public JunoBalanceMaintenanceInfo(ISicsClient sicsClient, IBalance balance)
            : base(sicsClient)
        {
            _balance = balance;
        }

        /// <summary>
        /// The mode is read first, so SetBalanceModeAsync is sent only when needed. The date is
        /// written afterwards, and nothing here switches the balance back out of InTennsMode.
        /// </summary>
        public override async Task SetNextServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            if((await _balance.GetBalanceModeAsync(cancellationToken)) != BalanceMode.InTennsMode)
            {
                await _balance.SetBalanceModeAsync(BalanceMode.InTennsMode, cancellationToken);
            }
            await base.WriteDate("XM1002", date, cancellationToken);
        }
    }
}
