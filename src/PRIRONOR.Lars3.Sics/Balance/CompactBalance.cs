using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// A balance in one piece (no separate bridge and terminal): its data comes from the balance
    /// entry of I14.
    /// </summary>
    public class CompactBalance : Balance, ICompactBalance
    {
        private readonly I14Reader _i14Reader = new I14Reader();

        public CompactBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
        }

        public virtual Task<Tdnr> GetTdnrAsync(CancellationToken cancellationToken)
        {
            return _i14Reader.GetBalanceTdnrAsync(SicsClient, cancellationToken);
        }

        public virtual Task<string> GetSoftwareVersionAsync(CancellationToken cancellationToken)
        {
            return _i14Reader.GetBalanceSoftwareVersionAsync(SicsClient, cancellationToken);
        }

        /// <summary>
        /// Writes the serial number with XP0304 under exclusive access.
        /// </summary>
        public Task SetBalanceSerialNumberAsync(string serialNumber, CancellationToken cancellationToken)
        {
            return new StatusCommand(SicsClient, "XP0304")
                .AddArgument(serialNumber)
                .ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);
        }

        /// <summary>
        /// The CSA correction factor of the load cell (XP0325).
        /// </summary>
        public Task<decimal> GetCsaCorrectionFactorAsync(CancellationToken cancellationToken)
        {
            return new SingleDecimalReadCommand(SicsClient, "XP0325").ExecuteAsync(cancellationToken);
        }
    }
}
