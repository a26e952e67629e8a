using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// The pipette-check tolerance of a balance, in percent.
    /// </summary>
    public interface IPipetteCheck
    {
        Task<int> GetTolerancePercentAsync(CancellationToken cancellationToken);

        Task SetTolerancePercentAsync(int tolerance, CancellationToken cancellationToken);
    }
}
