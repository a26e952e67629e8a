using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The built-in weights of a balance.
    /// </summary>
    public interface IBuiltInWeights
    {
        /// <summary>
        /// Known once GetNumberOfWeights has read the number of weights.
        /// </summary>
        bool HasBuiltInWeights { get; }

        Task<int> GetNumberOfWeights(CancellationToken cancellationToken);

        /// <summary>
        /// Puts the given weights on the load cell; None lifts them all.
        /// </summary>
        Task ApplyWeight(CancellationToken cancellationToken, BuiltInWeight builtInWeight);
    }
}
