using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A connected balance: identification, modes, weighing commands and the settings the
    /// balance procedures read and write.
    /// </summary>
    public interface IBalance : IDevice
    {
        Task<BalanceMode> GetBalanceModeAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Switches the balance to the given mode; with waitForDeviceReady the call returns once
        /// the balance weighs again.
        /// </summary>
        Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady = true);

        Task<bool> IsManualSwitchingToServiceModeRequired(CancellationToken cancellationToken);

        Task<bool> IsApprovedModel(CancellationToken cancellationToken);

        Task<string> GetHardwareIdentification(CancellationToken cancellationToken);

        Task<string> GetCellIdAsync(CancellationToken cancellationToken);

        Task<string> GetAnalogPcbacId(CancellationToken cancellationToken);

        Task<string> GetLoadCellMaterialNumberAsync(CancellationToken cancellationToken);

        Task<uint> GetQualityCodeAsync(CancellationToken cancellationToken);

        Task<Tuple<string, string>[]> GetSoftwareVersionListAsync(CancellationToken cancellationToken);

        /// <summary>
        /// All I14 entries read so far, each as its list of fields.
        /// </summary>
        List<List<string>> GetAllI14Entries();






        Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken);

        Task<IAdjustmentInfo> GetAdjustmentInfo(CancellationToken cancellationToken);

        Task<IBalanceProductionInfo> GetProductionInfo(CancellationToken cancellationToken);

        Task<KeyValuePair<string, decimal>> GetBalanceMaxCapacityAndWeightUnitAsync(CancellationToken cancellationToken);

        Task<Unit> GetDefinitionUnitAsync(CancellationToken cancellationToken);

        Task<Unit> GetDisplayUnitAsync(CancellationToken cancellationToken);

        Task<Unit> GetHostUnitAsync(CancellationToken cancellationToken);

        Task<Readability> GetReadability(CancellationToken cancellationToken);

        Task<IList<Readability>> GetReadabilities(CancellationToken cancellationToken);

        Task<Weight> GetTestWeightAsync(CancellationToken cancellationToken);

        Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken);

        Task<Weight> GetStandardCalibrationWeightAsync(CancellationToken cancellationToken);

        Task<Weight> GetTareValueAsync(CancellationToken cancellationToken);

        Task<Weight> SetTareValueAsync(CancellationToken cancellationToken, Weight tareWeight);

        Task ClearTareAsync(CancellationToken cancellationToken);

        Task TareAsync(CancellationToken cancellationToken);

        Task ZeroAsync(CancellationToken cancellationToken);

        Task SetBalanceToZeroAsync(CancellationToken cancellationToken);

        Task SwitchBalanceOnAsync(CancellationToken cancellationToken);

        Task RestartAsync(CancellationToken cancellationToken, bool throwException = false);

        Task<decimal> GetLoadCellTemperature(CancellationToken cancellationToken);

        Task<InclinationState> GetInclinationState(CancellationToken cancellationToken);

        Task<InclinometerStatus> GetInclinometerStatus(CancellationToken cancellationToken);

        Task SetInclinometerCommand(InclinometerCommand operation, CancellationToken cancellationToken, int timeOutInMilliseconds = 0);

        Task<IEnumerable<Language>> GetSupportedLanguagesAsync(CancellationToken cancellationToken);

        Task<Language> GetFactoryLanguageAsync(CancellationToken cancellationToken);

        Task SetFactoryLanguageAsync(Language language, CancellationToken cancellationToken);

        Task<ServiceMenuLock> GetServiceMenuLockAsync(CancellationToken cancellationToken);

        Task SetServiceMenuLockAsync(ServiceMenuLock serviceMenuLock, CancellationToken cancellationToken);

        /// <summary>
        /// The three weighing profiles: names, enabled flags, weighing modes, environment modes,
        /// value releases, auto zero flags and readabilities.
        /// </summary>
        Task<Tuple<List<string>, List<bool>, List<WeighingMode>, List<EnvironmentMode>, List<ValueRelease>, List<bool>, List<Readability>>> GetWeighingProfiles(CancellationToken cancellationToken, bool ignoreException);

        /// <summary>
        /// The three calibration and min-weigh entries: ids, certificate ids, calibration dates,
        /// next calibration dates, smallest net weights and their units.
        /// </summary>
        Task<Tuple<List<uint>, List<string>, List<DateTime>, List<DateTime>, List<decimal?>, List<Unit>>> GetCalibrationAndMinWeighSettings(CancellationToken cancellationToken);
    }
}
