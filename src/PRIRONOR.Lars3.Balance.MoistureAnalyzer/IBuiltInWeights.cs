using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    /// <summary>
    /// The built-in weights of a moisture analyzer, which may have none: GetIfHasBuiltInWeights
    /// probes once, and HasBuiltInWeights can be read after it.
    /// </summary>
    public interface IBuiltInWeights : PRIRONOR.Lars3.Balance.IBuiltInWeights
    {
        Task<bool> GetIfHasBuiltInWeights(CancellationToken cancellationToken);
    }
}
