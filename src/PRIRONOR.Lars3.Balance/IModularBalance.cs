using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A balance built of a weighing bridge and a terminal, each with its own identification,
    /// plus the settings such balances keep (min-weigh methods, weighing parameters, options).
    /// </summary>
    public interface IModularBalance : IBalance
    {
        Task<string> GetBridgeModelDesignationAsync(CancellationToken cancellationToken);

        Task<string> GetTerminalModelDesignationAsync(CancellationToken cancellationToken);

        Task<string> GetBridgeSerialNumberAsync(CancellationToken cancellationToken);

        Task SetBridgeSerialNumberAsync(string serialNumber, CancellationToken cancellationToken);

        Task<string> GetTerminalSerialNumberAsync(CancellationToken cancellationToken);

        Task SetTerminalSerialNumberAsync(string serialNumber, CancellationToken cancellationToken);

        Task<string> GetBridgeSoftwareVersionAsync(CancellationToken cancellationToken);

        Task<string> GetTerminalSoftwareVersionAsync(CancellationToken cancellationToken);

        Task<string> GetOptionSoftwareVersionAsync(CancellationToken cancellationToken);

        Task<Tdnr> GetBridgeTdnrAsync(CancellationToken cancellationToken);

        Task<Tdnr> GetTerminalTdnrAsync(CancellationToken cancellationToken);

        Task<bool> IsDosingSystem(CancellationToken cancellationToken);

        Task<bool> HasAutoSampler(CancellationToken cancellationToken);

        Task<bool> HasIonizer(CancellationToken cancellationToken);

        /// <summary>
        /// The selectable applications; param and paramFactory are written first when not -1.
        /// </summary>
        Task<Tuple<int, int>> SelectableApplications(CancellationToken cancellationToken, int param = -1, int paramFactory = -1);

        Task RestartSoftwareAsync(CancellationToken cancellationToken);

        Task<decimal> GetBalanceMaxCapacityAsync(CancellationToken cancellationToken);

        Task<IList<WeighingMode>> GetWeighingModesAsync(CancellationToken cancellationToken);

        Task<IList<EnvironmentMode>> GetEnvironmentModesAsync(CancellationToken cancellationToken);

        Task<IList<ValueRelease>> GetValueReleasesAsync(CancellationToken cancellationToken);

        Task<double> GetStabilityFromBlock97(CancellationToken cancellationToken);

        Task<decimal> GetBlockSevenValue(CancellationToken cancellationToken);

        Task SetBlockSevenValuesAsync(List<double> blockSevenValues, CancellationToken cancellationToken);

        Task<Dictionary<int, Tuple<string, string>>> GetMinWeighMethodsListAsync(CancellationToken cancellationToken);

        Task<Tuple<string, string>> GetMinWeighMethodAsync(int methodIndex, CancellationToken cancellationToken);

        Task SetMinWeighMethod(int methodNumber, CancellationToken cancellationToken);

        Task<Dictionary<int, Dictionary<int, Tuple<string, string>>>> GetMinWeighLimitsListAsync(CancellationToken cancellationToken);

        Task<Dictionary<int, Tuple<string, string>>> GetMinWeighLimitsAsync(int methodIndex, CancellationToken cancellationToken);

        Task<Dictionary<int, WeighingSetting>> GetMinWeighWeighingParametersListAsync(CancellationToken cancellationToken);

        Task<WeighingSetting> GetMinWeighWeighingParametersAsync(int methodIndex, CancellationToken cancellationToken);

        Task<DateTime> GetMinWeighNextTestDateAsync(CancellationToken cancellationToken);

        Task SaveMinWeighParametersAsync(int methodIndex, string methodName, string testParameters, CancellationToken cancellationToken);

        Task SaveMinWeighSettingsAsync(int methodIndex, int rangeIndex, decimal tareValue, decimal smallestNetWeight, CancellationToken cancellationToken);

        Task SaveMinWeighWeighingParametersAsync(int methodIndex, WeighingSetting weighingSettings, CancellationToken cancellationToken);

        Task SaveDueDateAsync(DateTime dueDateTime, CancellationToken cancellationToken);
    }
}
