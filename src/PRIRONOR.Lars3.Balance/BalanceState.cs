using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// What the service record tells about a connected balance. UpdateState reads it from the
    /// balance; CreateRecord only writes what the last update read. Each balance family extends
    /// both with its own values.
    /// </summary>
    public class BalanceState
    {
        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly IBalance _balance;
        private readonly IBalanceMaintenanceInfo _balanceMaintenanceInfo;
        private readonly IBalanceModelDecomposer _modelDecomposer;
        private readonly ITypeDataStore _typeDataStore;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Used when the balance state itself is registered; it writes its record with the given
        /// record service.
        /// </summary>
        public BalanceState(ICore core, IBalance balance, IRecordService recordService, IBalanceMaintenanceInfo balanceMaintenanceInfo, IBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore)
            : this(core, balance, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
        {
            _recordService = recordService;
        }

        /// <summary>
        /// Used by the balance families, which write their own records.
        /// </summary>
        public BalanceState(ICore core, IBalance balance, IBalanceMaintenanceInfo balanceMaintenanceInfo, IBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            _core = core;
            _balance = balance;
            _balanceMaintenanceInfo = balanceMaintenanceInfo;
            _modelDecomposer = modelDecomposer;
            _typeDataStore = typeDataStore;
        }

        protected ICore Core => _core;

        protected IBalance Balance => _balance;

        protected IBalanceMaintenanceInfo BalanceMaintenanceInfo => _balanceMaintenanceInfo;

        protected IBalanceModelDecomposer ModelDecomposer => _modelDecomposer;

        protected ITypeDataStore TypeDataStore => _typeDataStore;

        /// <summary>
        /// The balance as the device database knows it; null before a device is loaded.
        /// </summary>
        public IDsmDevice DsmDevice => _core.Context?.DsmDevice;

        public BalanceMode BalanceMode { get; protected set; }

        public bool IsApprovedMode { get; protected set; }

        public string ModelDesignation { get; protected set; }

        public bool ModelDesignationIsOk => ModelDesignation != null && ModelDesignation == DsmDevice?.ModelName;

        public string SerialNumber { get; protected set; }

        public bool SerialNumberIsOk => SerialNumber != null && SerialNumber == DsmDevice?.SerialNumber;

        /// <summary>
        /// Null when the balance cannot tell its load cell.
        /// </summary>
        public string CellId { get; protected set; }

        public bool CellIdIsOk => !string.IsNullOrWhiteSpace(CellId);

        /// <summary>
        /// The hardware identification of the main board; the families read it where their
        /// balances have one.
        /// </summary>
        public string MainPcbId { get; protected set; }

        public DateTime? LastServiceDate { get; protected set; }

        public DateTime? NextServiceDate { get; protected set; }

        public string ServiceTechnicianName { get; protected set; }

        /// <summary>
        /// Empty when the balance holds no address or cannot be asked.
        /// </summary>
        public string[] ServiceProviderAddress { get; protected set; } = new string[0];

        /// <summary>
        /// Software name and version of each component; null when not readable.
        /// </summary>
        public Tuple<string, string>[] SoftwareVersionList { get; protected set; }

        public Weight StandardCalibrationWeight { get; protected set; }

        public Unit DefinitionUnit { get; protected set; }

        public IAdjustmentInfo AdjustmentInfo { get; protected set; }

        public IBalanceProductionInfo ProductionInfo { get; protected set; }

        /// <summary>
        /// Reads identification and service data. Mode, model and serial number are required;
        /// every other value that the balance cannot give is left empty.
        /// </summary>
        public virtual async Task UpdateState(CancellationToken cancellationToken)
        {
            BalanceMode = await _balance.GetBalanceModeAsync(cancellationToken);
            ModelDesignation = await _balance.GetModelNameAsync(cancellationToken);
            SerialNumber = await _balance.GetSerialNumberAsync(cancellationToken);

            IsApprovedMode = await ReadOrDefault(() => _balance.IsApprovedModel(cancellationToken), false);
            CellId = await ReadOrDefault(() => _balance.GetCellIdAsync(cancellationToken), null);
            SoftwareVersionList = await ReadOrDefault(() => _balance.GetSoftwareVersionListAsync(cancellationToken), null);
            DefinitionUnit = await ReadOrDefault(() => _balance.GetDefinitionUnitAsync(cancellationToken), Unit.None);
            StandardCalibrationWeight = await ReadOrDefault(() => _balance.GetStandardCalibrationWeightAsync(cancellationToken), null);
            AdjustmentInfo = await ReadOrDefault(() => _balance.GetAdjustmentInfo(cancellationToken), null);
            ProductionInfo = await ReadOrDefault(() => _balance.GetProductionInfo(cancellationToken), null);

            if (_balanceMaintenanceInfo != null)
            {
                LastServiceDate = await ReadOrDefault(() => _balanceMaintenanceInfo.GetLastServiceDate(cancellationToken), null);
                NextServiceDate = await ReadOrDefault(() => _balanceMaintenanceInfo.GetNextServiceDate(cancellationToken), null);
                ServiceTechnicianName = await ReadOrDefault(() => _balanceMaintenanceInfo.GetServiceTechnicianName(cancellationToken), null);
                ServiceProviderAddress = (await ReadOrDefault(() => _balanceMaintenanceInfo.GetServiceProviderAddress(cancellationToken), null))
                                         ?? new string[0];
            }
        }

        /// <summary>
        /// Writes the service data and identification of the last update as a record named by the
        /// runtime type; taskName names the task in the history.
        /// </summary>
        public virtual void CreateRecord(string taskName)
        {
            if (_recordService == null)
            {
                Logger.Error("No record service to write the balance state with.");
                return;
            }

            try
            {
                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:GeneralTitle" });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:LastServiceDate", Value = LastServiceDate?.ToShortDateString() });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:NextServiceDate", Value = NextServiceDate?.ToShortDateString() });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:ServiceTechnicianName", Value = ServiceTechnicianName });
                if (ServiceProviderAddress.Length > 0)
                {
                    formattedResult.AppendParameters(new MultipleValuesParameter { Key = "Balance:ServiceProviderAddress", Values = ServiceProviderAddress });
                }

                formattedResult.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:InstrumentType", Value = ModelDesignation + StatusFromBool(ModelDesignationIsOk) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:SerialNumber", Value = SerialNumber + StatusFromBool(SerialNumberIsOk) });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:CellId", Value = CellId != null ? CellId + StatusFromBool(CellIdIsOk) : "Balance:NotReadable" });
                formattedResult.AppendParameters(new TranslatableMultipleValuesParameter
                {
                    Key = "Balance:PlatformInformation",
                    Values = SoftwareVersionList != null ? SoftwareVersionList.Select(item => item.Item1 + " " + item.Item2).ToArray() : new[] { "Balance:NotReadable" }
                });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:ProductionLinearization", Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionLinearization) });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:StandardCalibration", Value = AdjustmentStateToKey(AdjustmentInfo?.StandardCalibration) });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:ProductionCalibration", Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionCalibration) });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:UserCalibration", Value = AdjustmentStateToKey(AdjustmentInfo?.UserCalibration) });
                AddI14ContentToRecord(ref formattedResult);

                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(formattedResult);
                _recordService.FinishRecord(taskName);
            }
            catch (Exception ex)
            {
                Logger.Error("Record creation threw an exception", ex);
            }
        }

        /// <summary>
        /// Appends every entry the balance gave to I14 (its components and their versions), one
        /// row per entry with its fields.
        /// </summary>
        public void AddI14ContentToRecord(ref FormattedResult formattedResult)
        {
            var entries = _balance.GetAllI14Entries();
            if (entries == null || entries.Count == 0)
            {
                return;
            }

            formattedResult.AppendTitle(new Title { Key = "Balance:I14Title" });
            foreach (var entry in entries.Where(e => e != null && e.Count > 0))
            {
                formattedResult.AppendParameters(new MultipleValuesParameter { Key = "I14", Values = entry.ToArray() });
            }
        }

        /// <summary>
        /// The status suffix written behind a checked value.
        /// </summary>
        protected static string StatusFromBool(bool? status)
        {
            if (status == null)
            {
                return " (Status N/A)";
            }

            return status.Value ? " (Status Pass)" : " (Status Fail)";
        }

        /// <summary>
        /// The translation key of an adjustment state; unknown states read as not readable.
        /// </summary>
        protected static string AdjustmentStateToKey(AdjustmentState? state)
        {
            return state.HasValue ? "Balance:" + state.Value : "Balance:NotReadable";
        }

        private static async Task<T> ReadOrDefault<T>(Func<Task<T>> read, T defaultValue)
        {
            try
            {
                return await read();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Debug("Balance value not readable: " + e.Message);
                return defaultValue;
            }
        }
    }
}
