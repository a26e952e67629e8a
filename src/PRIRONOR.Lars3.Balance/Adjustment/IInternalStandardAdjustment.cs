using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Adjustment
{
    /// <summary>
    /// The standard adjustment with the built-in weights, as the balance runs it by itself.
    /// </summary>
    public interface IInternalStandardAdjustment
    {
        ExecutorResult Result { get; }

        Task ExecuteAsync(CancellationToken cancellationToken);
    }
}
