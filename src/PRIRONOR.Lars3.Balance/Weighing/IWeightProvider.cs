using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// Reads weights from the balance.
    /// </summary>
    public interface IWeightProvider
    {
        /// <summary>
        /// The current weight, stable or not.
        /// </summary>
        Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken);

        /// <summary>
        /// The current weight in SI units; timeout in milliseconds (-1 waits without limit), and
        /// the response codes that count as an answer.
        /// </summary>
        Task<IWeightSample> GetCurrentSiWeight(CancellationToken cancellationToken, int timeout, params string[] responseCodes);

        /// <summary>
        /// The next stable weight.
        /// </summary>
        Task<IWeightSample> GetStableWeight(CancellationToken cancellationToken);

        Task<IEnumerable<Unit>> GetSelectableUnits(CancellationToken cancellationToken);
    }
}
