using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The usage counters of a balance, each with its reset.
    /// </summary>
    public interface IBalanceStatistics
    {
        Task<string> GetTotalNumberOfWeighingsAsync(CancellationToken cancellationToken);

        Task ResetTotalNumberOfWeighingsAsync(CancellationToken cancellationToken);

        Task<string> GetTotalLoadWeighedAsync(CancellationToken cancellationToken);

        Task ResetTotalLoadWeighedAsync(CancellationToken cancellationToken);

        Task<string> GetTotalNumberOfKeyPressesAsync(CancellationToken cancellationToken);

        Task ResetTotalNumberOfKeyPressesAsync(CancellationToken cancellationToken);

        Task<string> GetTotalNumberOfBuiltInWeightMovementsAsync(CancellationToken cancellationToken);

        Task ResetTotalNumberOfBuiltInWeightMovementsAsync(CancellationToken cancellationToken);

        Task<OperatingHours> GetOperatingHoursAsync(CancellationToken cancellationToken);

        Task ResetOperatingHoursAsync(CancellationToken cancellationToken);

        Task<string> GetOperatingHoursSinceLastServiceAsync(CancellationToken cancellationToken);

        Task ResetOperatingHoursSinceLastServiceAsync(CancellationToken cancellationToken);

        Task<OperatingHours> GetBacklightOperatingHoursAsync(CancellationToken cancellationToken);

        Task ResetBacklightOperatingHoursAsync(CancellationToken cancellationToken);

        Task<Duration> GetPowerUpTimeAsync(CancellationToken cancellationToken);

        Task<IEnumerable<ApplicationActivationCounter>> GetApplicationActivationsAsync(CancellationToken cancellationToken);

        Task ResetApplicationActivationsAsync(CancellationToken cancellationToken);
    }
}
