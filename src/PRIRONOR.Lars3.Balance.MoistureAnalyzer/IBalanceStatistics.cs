using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    /// <summary>
    /// The statistics of a moisture analyzer: the balance counters, the heater hours, the door
    /// cycles and the temperature calibration data that the clear counter activities reset.
    /// </summary>
    public interface IBalanceStatistics : PRIRONOR.Lars3.Balance.IBalanceStatistics
    {
        Task<HeaterOperatingInfo> GetHeaterOperatingInfoAsync(CancellationToken cancellationToken);

        Task ResetHeaterOperatingHoursAsync(CancellationToken cancellationToken);

        Task<DoorCyclesInfo> GetDoorCyclesInfoAsync(CancellationToken cancellationToken);

        Task ResetDoorCyclesAsync(CancellationToken cancellationToken);

        Task ResetTemperatureCalibrationData(CancellationToken cancellationToken);

        Task ResetTemperatureCalibrationAndWeighCalibrationCount(CancellationToken cancellationToken);
    }
}
