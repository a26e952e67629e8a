using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A one-piece balance: a single type data number and serial number, plus its min-weigh and
    /// beeper settings.
    /// </summary>
    public interface ICompactBalance : IBalance
    {
        Task<Tdnr> GetTdnrAsync(CancellationToken cancellationToken);

        Task SetBalanceSerialNumberAsync(string serialNumber, CancellationToken cancellationToken);

        Task<decimal> GetCsaCorrectionFactorAsync(CancellationToken cancellationToken);

        Task<decimal> GetBalanceMaxCapacityAsync(CancellationToken cancellationToken);

        Task<int> GetBeepVolume(CancellationToken cancellationToken);

        Task SetBeepVolume(int volume, CancellationToken cancellationToken);

        Task<Tuple<string, string>[]> GetMinWeighNameAndTestParametersListAsync(CancellationToken cancellationToken);

        Task<Tuple<string, string>[]> GetMinWeighSettingsListAsync(CancellationToken cancellationToken);

        Task SaveMinWeighParametersAsync(int methodIndex, string methodName, string testParameters, CancellationToken cancellationToken);

        Task SaveMinWeighSettingsAsync(int methodIndex, int rangeIndex, decimal tareValue, decimal smallestNetWeight, CancellationToken cancellationToken);

        Task SaveDueDateAsync(DateTime dueDateTime, CancellationToken cancellationToken);
    }
}
