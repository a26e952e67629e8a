/*
 * Collects identity, version, validity and settings data from a modular balance with a separate
 * bridge and terminal, stores it in properties, and turns it into a service record. UpdateState
 * must run first. It calls the base update, reads each value from the modular balance, the
 * maintenance info and the balance in a fixed order, and checks the bridge and terminal Tdnr
 * against the type data store. CreateRecord later reads only these stored properties, lays them
 * out as titled sections with status marks, and hands the result to the record service. Several
 * reads are wrapped so that a failure leaves a fallback value instead of ending the update.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Balance.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
  using Record = PRIRONOR.Lars3.Record;

  public class TigrisBalanceState : BalanceState
  {
    /// <summary>
    /// Shared by all instances and used only to log a failed record creation.
    /// </summary>
    private static readonly ILogger Logger = new Logger();

    private readonly IModularBalanceModelDecomposer _modelDecomposer;
    private readonly IModularBalance _modularBalance;
    private readonly IBalanceStatistics _balanceStatistics;
    private readonly PRIRONOR.Lars3.Record.IRecordService _recordService;
    public string BridgeModelDesignation { get; private set; }
    /// <summary>
    /// True only when the bridge designation read in UpdateState equals what the decomposer maps
    /// the device model name to; with no DsmDevice, a null model name is passed to the decomposer.
    /// </summary>
    public bool BridgeModelIsOk
    {
      get { return BridgeModelDesignation == _modelDecomposer.GetBridgeModelByBalanceModel(DsmDevice?.ModelName); }
    }
    /// <summary>
    /// With no DsmDevice the comparison is against null, so it holds only if BridgeSerialNumber is
    /// null as well.
    /// </summary>
    public bool BridgeSerialNumberIsOk
    {
      get { return BridgeSerialNumber == DsmDevice?.SerialNumber; }
    }

    public string TerminalModelDesignation { get; private set; }
    /// <summary>
    /// Delegates the terminal check to the decomposer, passing the designation read in UpdateState
    /// and the device model name, which is null when no DsmDevice is present.
    /// </summary>
    public bool TerminalModelIsOk
    { get { return _modelDecomposer.IsTerminalModelOk(TerminalModelDesignation, DsmDevice?.ModelName); } }
    public DateTime? NextBatteryChangeDate { get; private set; }
    public Tdnr BridgeTdnr { get; private set; }
    public bool BridgeTdnrIsValid { get; private set; }
    public Tdnr TerminalTdnr { get; protected set; }
    public bool TerminalTdnrIsValid { get; protected set; }

    public string BridgeSerialNumber { get; protected set; }
    public string TerminalSerialNumber { get; protected set; }

    public string BridgeSoftwareVersion { get; protected set; }
    public string TerminalSoftwareVersion { get; protected set; }

    public string OptionSoftwareVersion { get; protected set; }
    public bool OptionSoftwareVersionIsAvailable { get; protected set; }

    public WeighingSetting WeighingSetting { get; protected set; }
    public IEnumerable<ApplicationActivationCounter> ApplicationActivationCounters { get; protected set; }
    public ServiceMenuLock? ServiceMenuLock { get; private set; }

    protected IModularBalance ModularBalance
    {
      get { return _modularBalance; }
    }

    protected PRIRONOR.Lars3.Record.IRecordService RecordService
    {
      get { return _recordService; }
    }

    public TigrisBalanceState(ICore core, IBalance balance, IBalanceStatistics balanceStatistics, PRIRONOR.Lars3.Record.IRecordService recordService, IBalanceMaintenanceInfo balanceMaintenanceInfo,
      IModularBalanceModelDecomposer modelDecomposer,
      BaseClasses.TypeData.ITypeDataStore typeDataStore, IModularBalance modularBalance)
      : base(core, balance, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
    {
      _modelDecomposer = modelDecomposer;
      _recordService = recordService;
      _modularBalance = modularBalance;
      // balanceStatistics is the only argument checked here; the other dependencies are stored as
      // given.
      if (balanceStatistics == null)
        throw new ArgumentNullException(nameof(balanceStatistics));
      _balanceStatistics = balanceStatistics;
    }

    /// <summary>
    /// Overwrites the properties on each call. Reads outside a try block propagate their exception,
    /// so properties set earlier in this call keep their new values and later ones keep their
    /// previous values.
    /// </summary>
    public override async Task UpdateState(CancellationToken cancellationToken)
    {
      await base.UpdateState(cancellationToken);

      BridgeModelDesignation = await _modularBalance.GetBridgeModelDesignationAsync(cancellationToken);
      TerminalModelDesignation = await _modularBalance.GetTerminalModelDesignationAsync(cancellationToken);
      NextBatteryChangeDate = await BalanceMaintenanceInfo.GetNextBatteryChangeDate(cancellationToken);

      // Any failure here, cancellation included, leaves ServiceMenuLock null, and CreateRecord
      // then lists the service menu as not readable.
      try
      {
        ServiceMenuLock = await _modularBalance.GetServiceMenuLockAsync(cancellationToken);
      }
      catch (Exception)
      {
        ServiceMenuLock = null;
      }

      BridgeTdnr = await _modularBalance.GetBridgeTdnrAsync(cancellationToken);
      // MainPcbId has to be read before the bridge Tdnr check below, because that check filters
      // the type data sets by it.
      MainPcbId = await Balance.GetHardwareIdentification(cancellationToken);

      try
      {
        // Takes the bridge model's type data sets that match the main PCB id, keeps one set per
        // Tdnr, and marks the bridge Tdnr valid if any of them carries it; any exception along the
        // way gives false.
        var bTypeData = TypeDataStore.SearchModel(BridgeModelDesignation).TypeDataSetsByHwId(MainPcbId).GroupBy(o => o.Tdnr).Select(group => group.First());
        BridgeTdnrIsValid = bTypeData.Any(set => set.Tdnr == BridgeTdnr);
      }
      catch (Exception)
      {
        BridgeTdnrIsValid = false;
      }

      try
      {
        // A failed read is ignored, so TerminalTdnr keeps the value from the previous update (null
        // on the first one), and the check below runs against that value.
        TerminalTdnr = await _modularBalance.GetTerminalTdnrAsync(cancellationToken);
      }
      catch (Exception)
      {
      }
      try
      {
        // Unlike the bridge check, this searches all type data sets of the terminal model, with no
        // hardware id filter.
        var tTypeData = TypeDataStore.SearchModel(TerminalModelDesignation).AllTypeDataSets.GroupBy(o => o.Tdnr).Select(group => group.First());
        TerminalTdnrIsValid = tTypeData.Any(set => set.Tdnr == TerminalTdnr);
      }
      catch (Exception)
      {
        TerminalTdnrIsValid = false;
      }
      BridgeSerialNumber = await _modularBalance.GetBridgeSerialNumberAsync(cancellationToken);
      TerminalSerialNumber = await _modularBalance.GetTerminalSerialNumberAsync(cancellationToken);

      BridgeSoftwareVersion = await _modularBalance.GetBridgeSoftwareVersionAsync(cancellationToken);
      TerminalSoftwareVersion = await _modularBalance.GetTerminalSoftwareVersionAsync(cancellationToken);

      OptionSoftwareVersion = await _modularBalance.GetOptionSoftwareVersionAsync(cancellationToken);
      // Null means the balance reported no option software, and the flag is then false.
      OptionSoftwareVersionIsAvailable = (OptionSoftwareVersion != null);

      // CreateRecord reads the fields of WeighingSetting directly, so it depends on this line
      // having run.
      WeighingSetting = (await Balance.GetBalanceCondition(cancellationToken)).WeighingSetting;

      try
      {
        // For terminal software version "5.20" the counters are not requested and the property
        // keeps its previous value; on other versions a failed read sets it to null, and
        // CreateRecord then leaves out the counters section.
        if (TerminalSoftwareVersion != "5.20")
          ApplicationActivationCounters = await _balanceStatistics.GetApplicationActivationsAsync(cancellationToken);
      }
      catch (Exception)
      {
        ApplicationActivationCounters = null;
      }

    }

    /// <summary>
    /// Builds the record only from the values stored by UpdateState, so it is meant to be called
    /// after an update. Any exception while building or writing is logged and not rethrown, so the
    /// caller cannot tell whether a record was written.
    /// </summary>
    override public void CreateRecord(string taskName)
    {
      try
      {
        var formattedResult = new Record.FormattedResult();
        formattedResult.AppendTitle(new Record.Title() { Key = "Balance:GeneralTitle" });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:LastServiceDate", Value = LastServiceDate != null ? LastServiceDate.Value.ToShortDateString() : null });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:NextServiceDate", Value = NextServiceDate != null ? NextServiceDate.Value.ToShortDateString() : null });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:NextBatteryChangeDate", Value = NextBatteryChangeDate != null ? NextBatteryChangeDate.Value.ToShortDateString() : null });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:ServiceTechnicianName", Value = ServiceTechnicianName });
        // The service provider address block is left out when the address has no entries.
        if (ServiceProviderAddress.Length > 0)
        {
          formattedResult.AppendParameters(new Record.MultipleValuesParameter() { Key = "Balance:ServiceProviderAddress", Values = ServiceProviderAddress });
        }

        formattedResult.AppendTitle(new Record.Title() { Key = "Balance:InstrumentTitle" });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:BalanceMode", Value = Localization.EnumToTranslatableKey.GetKey(BalanceMode) });
        // Each identity line joins the value with StatusFromBool of its matching check, so the
        // record shows the value and its check result together.
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:InstrumentType", Value = ModelDesignation + StatusFromBool(ModelDesignationIsOk) });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "DaVinci:BridgeType", Value = BridgeModelDesignation + StatusFromBool(BridgeModelIsOk) });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "DaVinci:BridgeTdnr", Value = BridgeTdnr?.ToString() + StatusFromBool(BridgeTdnrIsValid) });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "DaVinci:BridgeSerialNumber", Value = BridgeSerialNumber + StatusFromBool(BridgeSerialNumberIsOk) });
        // These translatable parameters carry either a formatted value or the
        // "Balance:NotReadable" key when the source is null.
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:CellId", Value = CellId != null ? CellId + StatusFromBool(CellIdIsOk) : "Balance:NotReadable" });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "DaVinci:TerminalType", Value = TerminalModelDesignation + StatusFromBool(TerminalModelIsOk) });
        // A null TerminalTdnr is listed with an invalid status.
        formattedResult.AppendParameter(new Record.Parameter() { Key = "DaVinci:TerminalTdnr", Value = TerminalTdnr?.ToString() + StatusFromBool(TerminalTdnr?.IsValidProductTdnr ?? false) });
        // The terminal serial number counts as valid whenever it is non-empty; it is not compared
        // with the device.
        formattedResult.AppendParameter(new Record.Parameter() { Key = "DaVinci:TerminalSerialNumber", Value = TerminalSerialNumber + StatusFromBool(!String.IsNullOrEmpty(TerminalSerialNumber)) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:ProductionDate", Value = ProductionInfo != null ? ProductionInfo.ProductionDate.ToShortDateString() : "Balance:NotReadable" });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:BridgeSoftwareVersion", Value = BridgeSoftwareVersion });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:TerminalSoftwareVersion", Value = TerminalSoftwareVersion });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:FamilyCluster", Value = ProductionInfo != null ? ProductionInfo.FamilyCluster : "Balance:NotReadable" });
        formattedResult.AppendParameter(new Record.Parameter() { Key = "Balance:MainPcbId", Value = MainPcbId });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:ServiceMenu", Value = ServiceMenuLock != null ? Localization.EnumToTranslatableKey.GetKey(ServiceMenuLock) : "Balance:NotReadable" });

        formattedResult.AppendTitle(new Record.Title() { Key = "Balance:SettingsTitle" });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:StandardCalibrationWeight", Value = StandardCalibrationWeight != null ? PRIRONOR.Lars3.Balance.Record.RecordHelper.FormatWeight(StandardCalibrationWeight, DefinitionUnit) : "Balance:NotReadable" });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:WeighingMode", Value = Localization.EnumToTranslatableKey.GetKey(WeighingSetting.WeighingMode) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:Environment", Value = Localization.EnumToTranslatableKey.GetKey(WeighingSetting.EnvironmentMode) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:AutoZero", Value = Localization.EnumToTranslatableKey.GetKey(WeighingSetting.AutoZero) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:Readability", Value = Localization.EnumToTranslatableKey.GetKey(WeighingSetting.Readability) });

        formattedResult.AppendTitle(new Record.Title() { Key = "Balance:StatusAndStatisticsTitle" });
        // When AdjustmentInfo is null, the null-conditional passes null to AdjustmentStateToKey
        // for all four adjustment lines.
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:ProductionLinearization", Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionLinearization) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:StandardCalibration", Value = AdjustmentStateToKey(AdjustmentInfo?.StandardCalibration) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:ProductionCalibration", Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionCalibration) });
        formattedResult.AppendParameter(new Record.TranslatableParameter() { Key = "Balance:UserCalibration", Value = AdjustmentStateToKey(AdjustmentInfo?.UserCalibration) });

        // The counters section appears only when counters were read. It has a "Balance:Counters"
        // title, then one parameter per application with its activation count.
        if (ApplicationActivationCounters != null)
        {
          formattedResult.AppendTitle(new Record.Title() { Key = "Balance:Counters" });
          formattedResult.AppendTitle(new Record.Title() { Key = "Balance:ApplicationActivationCounters" });
          foreach (var counter in ApplicationActivationCounters)
          {
            formattedResult.AppendParameter(new Record.Parameter()
            {
              Key = Localization.EnumToTranslatableKey.GetKey(counter.Application),
              Value = counter.Activations.ToString()
            });
          }
        }

        // The content added here comes after all sections above and before the record is written,
        // so it ends up last.
        AddI14ContentToRecord(ref formattedResult);

        // The record is started under this instance's full type name, given the single formatted
        // part, and finished under the caller's task name, in that order.
        _recordService.StartRecord(GetType().FullName);
        _recordService.AppendPart(formattedResult);
        _recordService.FinishRecord(taskName);
      }
      catch (Exception e)
      {
        Logger.Error("Record creation threw an exception", e);
      }
    }
  }
}
