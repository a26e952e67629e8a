using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Specification;

namespace PRIRONOR.Lars3.Balance.MinWeigh
{
    /// <summary>
    /// Reads and writes the min-weigh settings of the balance and the limits they are set within.
    /// </summary>
    public interface IMinWeighSettingsManager
    {
        ReadOnlyObservableCollection<IMinWeighSettings> MinWeighSettingsCollection { get; }

        ReadOnlyObservableCollection<IMinWeighGroup> MinWeighGroups { get; }

        Task LoadMinWeighSettingsCollectionAsync(CancellationToken cancellationToken);

        Task<bool> SaveMinweighEntryAsync(IMinWeighSettings minweighSettings, CancellationToken cancellationToken);

        Task<bool> DeleteAllMinWeighDataAsync(ulong toleranceProfileId, int mWCount, CancellationToken cancellationToken);

        Task<ITotalRangeDefinition> GetTotalRangeDefinitionAsync(CancellationToken cancellationToken);

        Task<bool> GetIsAutoZeroChangeable(CancellationToken cancellationToken);

        Task<int> GetAllowedEnvironmentsAsync(CancellationToken cancellationToken);

        Task<int> GetAllowedValueReleasesAsync(CancellationToken cancellationToken);

        Task<int> GetAllowedFiltersAsync(CancellationToken cancellationToken);
    }
}
