using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// Reads, writes and deletes the tolerance profiles of the balance and its service profile.
    /// </summary>
    public interface IToleranceProfileManager
    {
        ReadOnlyObservableCollection<IToleranceProfile> ToleranceProfiles { get; }

        IServiceToleranceProfile ServiceToleranceProfile { get; }

        Task LoadToleranceProfiles(CancellationToken cancellationToken);

        Task LoadServiceProfile(CancellationToken cancellationToken);

        IToleranceProfile CreateNewToleranceProfile();

        IToleranceProfileExtended CreateNewToleranceProfileExtended();

        /// <summary>
        /// Fills destToleranceProfiles with an extended profile for each source profile.
        /// </summary>
        void GenerateToleranceProfilesExtended(ReadOnlyObservableCollection<IToleranceProfile> srcToleranceProfiles, ObservableCollection<IToleranceProfileExtended> destToleranceProfiles);

        Task SaveToleranceProfileAsync(IToleranceProfile toleranceProfile, CancellationToken cancellationToken);

        Task<bool> SaveToleranceProfileAsync(IToleranceProfileExtended toleranceProfileExtended, ICalibration calibration, WeighingSetting weighingSetting, IEnumerable<Unit> selectedUnits, bool isDefault, CancellationToken cancellationToken);

        Task SaveServiceToleranceProfileAsync(IServiceToleranceProfile serviceToleranceProfile, WeighingSetting weighingSetting, CancellationToken cancellationToken);

        Task<bool> DeleteToleranceProfileAsync(IToleranceProfile serviceToleranceProfile, CancellationToken cancellationToken);
    }
}
