using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
    /// <summary>
    /// Reads the positions the height stop measures.
    /// </summary>
    public interface IHeightStopAdjustment
    {
        Task<double> GetUpperPositionAsync(CancellationToken cancellationToken);

        Task<double> GetLowerPositionAsync(CancellationToken cancellationToken);
    }
}
