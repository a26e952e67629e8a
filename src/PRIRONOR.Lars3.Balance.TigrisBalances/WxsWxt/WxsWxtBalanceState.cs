/*
 * Gathers the service-relevant state of this balance family and writes it as a formatted record.
 * UpdateState reads the DSM session, then asks whether a terminal is attached. That answer sets
 * the device-info exclusions and decides how the base state is loaded, with a reduced fallback
 * when there is no terminal and the base update throws. It then reads system numbers, the service
 * counter and application activation counters, each guarded so that a failed read leaves null.
 * CreateRecord prints whatever the last UpdateState stored and includes terminal rows only when
 * HasTerminal is true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt
{
    public class WxsWxtBalanceState : TigrisBalanceState
    {
        /// <summary>
        /// Casts the base Balance to this family's Balance type; every family-specific query below
        /// goes through this property, so a different balance type would throw InvalidCastException
        /// on access.
        /// </summary>
        public Balance         WxsWxtBalance => (Balance)Balance;

        public string DsmVersion { get; private set; }
        public string TechnicianId { get; private set; }

        /// <summary>
        /// This value decides both the UpdateState path and which terminal rows CreateRecord
        /// prints.
        /// </summary>
        public bool            HasTerminal { get; private set; }
        public string          LcdType { get; private set; }
        public string          TerminalMemoryBadBlocks { get; private set; }

        public string          SystemNumberEvaluationUnit { get; private set; }
        public string          SystemNumberModule { get; private set; }
        public string          ServiceCounter { get; private set; }

        private readonly IDsmService      _dsmService;
        private readonly IBalanceStatistics _balanceStatistics;

        public WxsWxtBalanceState(
            ICore core,
            IBalance balance,
            IRecordService recordService,
            Lars3.DSM.IDsmService dsmService,
            IBalanceMaintenanceInfo balanceMaintenanceInfo,
            IModularBalanceModelDecomposer modelDecomposer,
            ITypeDataStore typeDataStore,
            IModularBalance modularBalance,
            IBalanceStatistics balanceStatistics)
            : base(core, balance, balanceStatistics, recordService, balanceMaintenanceInfo, modelDecomposer, typeDataStore, modularBalance)
        {
            // These checks run after the base constructor has already received balanceStatistics;
            // a null argument raises ArgumentException with the parameter name as message.
            if (balanceStatistics == null)
                throw new ArgumentException("balanceStatistics");
            if (dsmService == null)
                throw new ArgumentException("dsmService");

            _balanceStatistics = balanceStatistics;
            _dsmService= dsmService;
        }

        public override async Task UpdateState(CancellationToken cancellationToken)
        {
            // The DSM session and terminal queries are not guarded, so a failure here ends
            // UpdateState before any property below is updated.
            var dsmSession = await _dsmService.GetDsmSessionAsync();
            DsmVersion = dsmSession.DsmVersion;
            TechnicianId = dsmSession.User.TechnicianId;

            HasTerminal   = await WxsWxtBalance.HasTerminal(cancellationToken);
            if (HasTerminal)
            {
                // Reset permanently deactivated fields as soon as the customer has a terminal
                if (!(await Balance.GetModelNameAsync(cancellationToken)).StartsWith("WXTP"))
                {
                    // Except on WXTP models, the exclusion list is reset to change history only;
                    // WXTP models keep the exclusions they already had.
                    Core.Context.DeviceInfoExclusionList.ClearAllExclusions();
                    Core.Context.DeviceInfoExclusionList.AddExclusion(Text.ChangeHistoryTitle);
                }
                // With a terminal the base update is not wrapped, so its exceptions propagate; LCD
                // type and bad-block data are read only on this path.
                await base.UpdateState(cancellationToken);
                LcdType                 = await WxsWxtBalance.GetLcdType(cancellationToken);
                TerminalMemoryBadBlocks = await WxsWxtBalance.GetTerminalMemoryBadDataBlocks(cancellationToken);
            }
            else
            {
                // Without a terminal the list is rebuilt with four exclusions, among them the
                // load-min-weigh-data entry.
                Core.Context.DeviceInfoExclusionList.ClearAllExclusions();
                Core.Context.DeviceInfoExclusionList.AddExclusion(Text.FactoryLanguageTitle);
                Core.Context.DeviceInfoExclusionList.AddExclusion(Text.ChangeHistoryTitle);
                Core.Context.DeviceInfoExclusionList.AddExclusion(Text.LoadMinWeighData);
                Core.Context.DeviceInfoExclusionList.AddExclusion(Text.ServiceMenuLockTitle);
                try
                {
                    // Here a base update failure is absorbed: terminal values are cleared, and
                    // only the module values and weighing setting are reloaded.
                    await base.UpdateState(cancellationToken);
                }
                catch (Exception)
                {
                    TerminalTdnr =          null;
                    TerminalTdnrIsValid =   false;

                    // These reloads are not guarded, so a failure in one of them still escapes
                    // UpdateState.
                    BridgeSerialNumber =            await ModularBalance.GetBridgeSerialNumberAsync(cancellationToken);
                    TerminalSerialNumber =          null;
                    BridgeSoftwareVersion =         await ModularBalance.GetBridgeSoftwareVersionAsync(cancellationToken);
                    TerminalSoftwareVersion =       null;
                    WeighingSetting = (await Balance.GetBalanceCondition(cancellationToken)).WeighingSetting;
                }
            }

            // Both system numbers share one guard, so if the module number fails, the evaluation
            // unit number is nulled too, even when it was read.
            try
            {
                SystemNumberEvaluationUnit = await WxsWxtBalance.GetElectronicUnit(cancellationToken);
                SystemNumberModule = await WxsWxtBalance.GetCurrentBridgeSystemNumber(cancellationToken);
            }
            catch (Exception)
            {
                SystemNumberEvaluationUnit =    null;
                SystemNumberModule =            null;
            }

            try
            {
                // A null counter is printed by CreateRecord as the Balance:NotReadable key.
                ServiceCounter = await WxsWxtBalance.GetServiceCounter(cancellationToken);
            }
            catch (Exception)
            {
                ServiceCounter = null;
            }

            try
            {
                // Null here makes CreateRecord leave out the whole counters section.
                ApplicationActivationCounters = await _balanceStatistics.GetApplicationActivationsAsync(cancellationToken);
            }
            catch (Exception)
            {
                ApplicationActivationCounters = null;
            }
        }

        public override void CreateRecord(string taskName)
        {
            try
            {
                // Sections are appended as general, instrument, settings, status and statistics,
                // then the optional counters, each started by an AppendTitle call.
                var recordResult = new FormattedResult();
                recordResult.AppendTitle(new Title { Key = "Balance:GeneralTitle" });
                // A missing service date gives a null value through the null-conditional call
                // instead of throwing.
                recordResult.AppendParameter(new Parameter { Key = "Balance:LastServiceDate", Value = LastServiceDate?.ToShortDateString() });
                recordResult.AppendParameter(new Parameter { Key = "Balance:NextServiceDate", Value = NextServiceDate?.ToShortDateString() });
                recordResult.AppendParameter(new Parameter { Key = "Balance:NextBatteryChangeDate", Value = NextBatteryChangeDate?.ToShortDateString() });
                recordResult.AppendParameter(new Parameter { Key = "Balance:ServiceTechnicianName", Value = ServiceTechnicianName });
                recordResult.AppendParameter(new Parameter { Key = "DaVinci:DsmVersion", Value = DsmVersion });
                recordResult.AppendParameter(new Parameter { Key = "Balance:TechnicianId", Value = TechnicianId });

                // The address is added as a multi-value entry only when it has at least one
                // element.
                if (ServiceProviderAddress.Length != 0)
                {
                    recordResult.AppendParameters(new MultipleValuesParameter
                    {
                        Key = "Balance:ServiceProviderAddress",
                        Values = ServiceProviderAddress
                    });
                }
                recordResult.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:BalanceMode", Value = EnumToTranslatableKey.GetKey(BalanceMode) });

                // The instrument type row is printed only with a terminal, while the module rows
                // below are printed in both cases.
                if (HasTerminal)
                {
                    // The result of StatusFromBool for the matching validity flag is appended to
                    // each value.
                    recordResult.AppendParameter(new Parameter { Key = "Balance:InstrumentType", Value = ModelDesignation + StatusFromBool(ModelDesignationIsOk) });
                }

                recordResult.AppendParameter(new Parameter { Key = "Balance:ModuleType", Value = BridgeModelDesignation + StatusFromBool(BridgeModelIsOk) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:ModuleTdnr", Value = BridgeTdnr?.ToString() + StatusFromBool(BridgeTdnrIsValid) });
                recordResult.AppendParameter(new Parameter { Key = "Balance:ModuleSerialNumber", Value = BridgeSerialNumber + StatusFromBool(BridgeSerialNumberIsOk) });
                // Rows built as TranslatableParameter use the Balance:NotReadable key when a value
                // is missing; here a null CellId gives that key instead of a value with status.
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:CellId", Value = (CellId != null ? CellId + StatusFromBool(CellIdIsOk) : "Balance:NotReadable") });

                if (HasTerminal)
                {
                    recordResult.AppendParameter(new Parameter { Key = "DaVinci:TerminalType", Value = TerminalModelDesignation + StatusFromBool(TerminalModelIsOk) });
                    // A null TerminalTdnr is listed with an invalid status.
                    recordResult.AppendParameter(new Parameter { Key = "DaVinci:TerminalTdnr", Value = TerminalTdnr?.ToString() + StatusFromBool(TerminalTdnr?.IsValidProductTdnr ?? false) });
                    // The serial number status is valid only when the string is neither null nor
                    // empty.
                    recordResult.AppendParameter(new Parameter { Key = "DaVinci:TerminalSerialNumber", Value = TerminalSerialNumber + StatusFromBool(!string.IsNullOrEmpty(TerminalSerialNumber)) });
                    recordResult.AppendParameter(new Parameter { Key = "Balance:LcdType", Value = LcdType });
                    recordResult.AppendParameter(new Parameter { Key = "Balance:TerminalMemoryBadDataBlocks", Value = TerminalMemoryBadBlocks });
                }

                // Nulls left by the guarded reads in UpdateState become the Balance:NotReadable
                // key here.
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:SystemNumberEvaluationUnit", Value = SystemNumberEvaluationUnit ?? "Balance:NotReadable" });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:SystemNumberModule", Value = SystemNumberModule ?? "Balance:NotReadable" });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:ServiceCounter", Value = ServiceCounter ?? "Balance:NotReadable" });

                // Production date and family cluster both fall back to NotReadable when
                // ProductionInfo is null.
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:ProductionDate", Value = (ProductionInfo != null ? ProductionInfo.ProductionDate.ToShortDateString() : "Balance:NotReadable") });

                recordResult.AppendParameter(new Parameter { Key = "Balance:ModuleSoftwareVersion", Value = BridgeSoftwareVersion });
                if (HasTerminal)
                {
                    recordResult.AppendParameter(new Parameter { Key = "Balance:TerminalSoftwareVersion", Value = TerminalSoftwareVersion });
                }
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:FamilyCluster", Value = (ProductionInfo != null ? ProductionInfo.FamilyCluster : "Balance:NotReadable") });
                recordResult.AppendParameter(new Parameter { Key = "Balance:MainPcbId", Value = MainPcbId });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:ServiceMenu", Value = ServiceMenuLock != null ? EnumToTranslatableKey.GetKey(ServiceMenuLock) : "Balance:NotReadable" });

                recordResult.AppendTitle(new Title { Key = "Balance:SettingsTitle" });
                // The calibration weight is formatted in DefinitionUnit. The settings rows read
                // WeighingSetting, which the no-terminal fallback reloads from the balance
                // condition.
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:StandardCalibrationWeight", Value = StandardCalibrationWeight != null ? RecordHelper.FormatWeight(StandardCalibrationWeight, DefinitionUnit) : "Balance:NotReadable" });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:WeighingMode", Value = EnumToTranslatableKey.GetKey(WeighingSetting.WeighingMode) });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:Environment", Value = EnumToTranslatableKey.GetKey(WeighingSetting.EnvironmentMode) });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:AutoZero", Value = EnumToTranslatableKey.GetKey(WeighingSetting.AutoZero) });
                recordResult.AppendParameter(new TranslatableParameter { Key = "Balance:Readability", Value = EnumToTranslatableKey.GetKey(WeighingSetting.Readability) });

                recordResult.AppendTitle(new Title { Key = "Balance:StatusAndStatisticsTitle" });
                // AdjustmentStateToKey receives null for every adjustment row when AdjustmentInfo
                // is null.
                recordResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:ProductionLinearization",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionLinearization),
                });
                recordResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:StandardCalibration",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.StandardCalibration),
                });
                recordResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:ProductionCalibration",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionCalibration),
                });
                recordResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:UserCalibration",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.UserCalibration),
                });

                if (ApplicationActivationCounters != null)
                {
                    recordResult.AppendTitle(new Title { Key = "Balance:Counters" });
                    recordResult.AppendTitle(new Title { Key = "Balance:ApplicationActivationCounters" });
                    foreach (var counter in ApplicationActivationCounters)
                    {
                        // Each counter becomes one row keyed by its application enum, with the
                        // activation count as the value.
                        recordResult.AppendParameter(new Parameter { Key = EnumToTranslatableKey.GetKey(counter.Application), Value = counter.Activations.ToString() });
                    }
                }
                // The record is passed by ref, so AddI14ContentToRecord may add to it or replace
                // it before it is stored.
                AddI14ContentToRecord(ref recordResult);

                // The record is opened under this runtime type's full name, given its single part,
                // then finished under the caller's task name.
                RecordService.StartRecord(GetType().FullName);
                RecordService.AppendPart(recordResult);
                RecordService.FinishRecord(taskName);
            }
            catch (Exception ex)
            {
                // Any exception in building or storing the record is logged and swallowed, so the
                // caller gets no signal and no record may be stored.
                new Lars3.Logging.Logger().Error("Record creation threw an exception", ex);
            }
        }
    }

}
