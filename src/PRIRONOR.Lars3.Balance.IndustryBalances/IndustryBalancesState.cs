/*
 * Balance state that adds direct string reads used by the home activity. I2 supplies both
 * instrument type and model name, I3 is split into software version and Tdnr, and I4 gives the
 * serial number. Each call sends its own command, so one home activation sends I2 twice and I3
 * twice.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class IndustryBalancesState
        : BalanceState
    {
        readonly ISicsClient _sicsClient;

        public IndustryBalancesState(ICore core, IBalance balance, IBalanceMaintenanceInfo balanceMaintenanceInfo, 
                                   IBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore, ISicsClient sicsClient)
            : base(core, balance, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
        {
            _sicsClient = sicsClient;
        }

        /// <summary>
        /// Virtual, so a derived state may override it; here it is the same I2 read as
        /// GetModelNameAsync.
        /// </summary>
        public virtual async Task<string> GetInstrumentType(CancellationToken cancellationToken)
        {
            return await new SingleStringReadCommand(_sicsClient, "I2", null).ExecuteAsync(cancellationToken, true);
        }

        /// <summary>
        /// The I3 reply is split on single spaces and Tdnr is the second token, while GetSwVersion
        /// takes the first. For example, a reply "A B" gives "B" here and "A" there, and a reply
        /// with no space makes this index throw IndexOutOfRangeException.
        /// </summary>
        public async Task<string> GetTdnr(CancellationToken cancellationToken)
        {
            return (await new SingleStringReadCommand(_sicsClient, "I3", null).ExecuteAsync(cancellationToken, true)).Split(' ')[1];
        }

        public async Task<string> GetSwVersion(CancellationToken cancellationToken)
        {
            return (await new SingleStringReadCommand(_sicsClient, "I3", null).ExecuteAsync(cancellationToken, true)).Split(' ')[0];
        }

        public async Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            return await new SingleStringReadCommand(_sicsClient, "I2", null).ExecuteAsync(cancellationToken, true);
        }

        public async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return await new SingleStringReadCommand(_sicsClient, "I4", null).ExecuteAsync(cancellationToken, true);
        }
    }
}
