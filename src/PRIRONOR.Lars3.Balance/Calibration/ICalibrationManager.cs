using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Calibration
{
    /// <summary>
    /// Reads, saves and deletes the calibrations kept in the balance.
    /// </summary>
    public interface ICalibrationManager
    {
        /// <summary>
        /// The calibrations read by the last LoadCalibrations.
        /// </summary>
        ReadOnlyObservableCollection<ICalibration> Calibrations { get; }

        Task LoadCalibrations(CancellationToken cancellationToken);

        ICalibration CreateNewCalibration();

        Task SaveCalibrationAsync(ICalibration calibration, CancellationToken cancellationToken);

        Task DeleteCalibrationAsync(ICalibration calibration, CancellationToken cancellationToken);
    }
}
