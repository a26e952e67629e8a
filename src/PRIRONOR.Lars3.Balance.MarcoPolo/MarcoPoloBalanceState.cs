/*
 * Collects service, identification, settings and usage data from a balance and turns it into a
 * record. UpdateState first runs the base refresh and then reads battery date, type-data number,
 * hardware id, service-menu lock, weighing settings, correction factor and each statistic, in an
 * order that later steps depend on. CreateRecord reads only these stored properties, so it expects
 * UpdateState to have run first. A reading that fails with a caught exception is stored as null or
 * false, and is then either shown as "Balance:NotReadable" or left out of the record.
 * UpdateExclusionList and AreAdjustmentsSelectable use the model's type data to decide whether
 * user adjustments appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    public class MarcoPoloBalanceState : BalanceState, ISharedExtension
    {
        /// <summary>
        /// Static, so it is shared by every instance; only CreateRecord's failure path writes to
        /// it.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        private readonly ICompactBalance _compactBalance;
        private readonly IBalanceStatistics _balanceStatistics;
        private readonly IRecordService _recordService;
        private readonly ICore _core;

        public DateTime? NextBatteryChangeDate { get; private set; }
        public Tdnr Tdnr { get; private set; }
        /// <summary>
        /// True only when the type data for this model and hardware id contains the Tdnr that the
        /// balance reported; set by UpdateState.
        /// </summary>
        public bool TdnrIsValid { get; private set; }
        /// <summary>
        /// Starts true and is only ever cleared, by UpdateExclusionList; CreateRecord prints the
        /// user calibration line only while it is true.
        /// </summary>
        public bool UserAdjustmentsAllowed { get; private set; } = true;
        public WeighingSetting WeighingSetting { get; private set; }
        /// <summary>
        /// Null in approved mode, or when the balance answers the request with a syntax error.
        /// </summary>
        public decimal? CsaCorrectionFactor { get; private set; }
        /// <summary>
        /// The statistics below are kept as the balance's own text and printed unchanged; null
        /// means the balance answered that request with a syntax error, and the counter is then
        /// left out of the record.
        /// </summary>
        public string TotalNumberOfKeyPresses { get; private set; }
        public string TotalNumberOfBuiltInWeightMovements { get; private set; }
        public string OperatingHoursSinceLastService { get; private set; }
        public string TotalLoadWeighed { get; private set; }
        public string TotalNumberOfWeighings { get; private set; }
        public OperatingHours OperatingHours { get; private set; }
        public OperatingHours BacklightOperatingHours { get; private set; }
        public Duration PowerUpTime { get; private set; }
        public IEnumerable<ApplicationActivationCounter> ApplicationActivationCounters { get; private set; }
        public ServiceMenuLock? ServiceMenuLock { get; private set; }
        /// <summary>
        /// Gives derived classes access to the statistics source.
        /// </summary>
        protected IBalanceStatistics BalanceStatistics => _balanceStatistics;

        public MarcoPoloBalanceState(ICore core, IBalance balance, IRecordService recordService, IBalanceMaintenanceInfo balanceMaintenanceInfo, IBalanceModelDecomposer modelDecomposer
          , ITypeDataStore typeDataStore, ICompactBalance compactBalance, IBalanceStatistics balanceStatistics) : base(core, balance, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
        {
            _recordService = recordService;
            _compactBalance = compactBalance;
            _balanceStatistics = balanceStatistics;
            _core = core;
        }

        public override async Task UpdateState(CancellationToken cancellationToken)
        {
            // The base refresh runs first, so the base state is current before the values below
            // are read.
            await base.UpdateState(cancellationToken);

            try
            {
                // Any failure here only clears the date, and CreateRecord then omits the battery
                // line.
                NextBatteryChangeDate = await BalanceMaintenanceInfo.GetNextBatteryChangeDate(cancellationToken);
            }
            catch (Exception)
            {
                NextBatteryChangeDate = null;
            }

            // The Tdnr, MainPcbId and WeighingSetting reads are not wrapped, so a failure in any
            // of them ends the update with that exception and leaves the later properties at their
            // previous values.
            Tdnr = await _compactBalance.GetTdnrAsync(cancellationToken);

            // Must be read before the Tdnr check below, which filters type data by this hardware
            // id.
            MainPcbId = await Balance.GetHardwareIdentification(cancellationToken);

            try
            {
                // A failed read is shown as "Balance:NotReadable" in the record.
                ServiceMenuLock = await _compactBalance.GetServiceMenuLockAsync(cancellationToken);
            }
            catch (Exception)
            {
                ServiceMenuLock = null;
            }

            try
            {
                // Takes this model's type data sets that match the hardware id, keeps one per
                // distinct Tdnr, and marks the Tdnr valid if any of them equals it. For example,
                // if the sets carry Tdnrs A, A and B and the balance reports B, the Tdnr is valid.
                // Any exception from the search makes it invalid.
                IEnumerable<TypeDataSet> identicalHardwareModels = TypeDataStore.SearchModel(ModelDesignation).TypeDataSetsByHwId(MainPcbId)
                    .GroupBy(o => o.Tdnr)
                    .Select(group => group.First());

                TdnrIsValid = identicalHardwareModels.Any(set => set.Tdnr == Tdnr);
            }
            catch (Exception)
            {
                TdnrIsValid = false;
            }

            // Runs after the base refresh because it looks up ModelDesignation in the type data.
            UpdateExclusionList(cancellationToken);

            WeighingSetting = (await Balance.GetBalanceCondition(cancellationToken)).WeighingSetting;

            // In approved mode the factor is never requested and stays null, so the record never
            // shows it.
            if (IsApprovedMode)
            {
                CsaCorrectionFactor = null;
            }
            else
            {
                try
                {
                    // Only a syntax-error reply is caught here; any other exception ends the
                    // update.
                    CsaCorrectionFactor = await _compactBalance.GetCsaCorrectionFactorAsync(cancellationToken);
                }
                catch (SyntaxErrorException)
                {
                    CsaCorrectionFactor = null;
                }
            }

            // Each statistic is read on its own, so a syntax-error reply to one sets only that
            // value to null and the rest are still read. Other exception types end the update.
            try
            {
                TotalNumberOfKeyPresses = await _balanceStatistics.GetTotalNumberOfKeyPressesAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                TotalNumberOfKeyPresses = null;
            }

            try
            {
                TotalNumberOfBuiltInWeightMovements = await _balanceStatistics.GetTotalNumberOfBuiltInWeightMovementsAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                TotalNumberOfBuiltInWeightMovements = null;
            }

            try
            {
                OperatingHoursSinceLastService = await _balanceStatistics.GetOperatingHoursSinceLastServiceAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                OperatingHoursSinceLastService = null;
            }

            try
            {
                TotalLoadWeighed = await _balanceStatistics.GetTotalLoadWeighedAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                TotalLoadWeighed = null;
            }

            try
            {
                TotalNumberOfWeighings = await _balanceStatistics.GetTotalNumberOfWeighingsAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                TotalNumberOfWeighings = null;
            }

            try
            {
                OperatingHours = await _balanceStatistics.GetOperatingHoursAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                OperatingHours = null;
            }

            try
            {
                BacklightOperatingHours = await _balanceStatistics.GetBacklightOperatingHoursAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                BacklightOperatingHours = null;
            }

            try
            {
                PowerUpTime = await _balanceStatistics.GetPowerUpTimeAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                PowerUpTime = null;
            }

            try
            {
                // Unlike the statistics above, every exception is caught here, and a null list
                // leaves the whole activation section out of the record.
                ApplicationActivationCounters = await _balanceStatistics.GetApplicationActivationsAsync(cancellationToken);
            }
            catch (Exception)
            {
                ApplicationActivationCounters = null;
            }
        }

        /// <summary>
        /// When the model's type data rules out user adjustments, this clears the flag and replaces
        /// every exclusion in the core context list with the sensitivity-adjustment title alone.
        /// When adjustments are selectable, it changes nothing.
        /// </summary>
        protected virtual void UpdateExclusionList(CancellationToken cancellationToken)
        {
            if (!AreAdjustmentsSelectable(ModelDesignation))
            {
                UserAdjustmentsAllowed = false;
                _core.Context.DeviceInfoExclusionList.ClearAllExclusions();
                _core.Context.DeviceInfoExclusionList.AddExclusion(Text.ExternalUserSensitivityAdjustmentTitle);
            }
        }

        /// <summary>
        /// Walks the model's type data sets from last to first. The first set whose weighing
        /// element has a command starting with "XP0333" decides the result, and only the exact text
        /// "XP0333 0" returns false. For example, "XP0333 1" returns true. If no set has the
        /// command, or any lookup throws, adjustments count as selectable.
        /// </summary>
        public bool AreAdjustmentsSelectable(string systemModel)
        {
            try
            {
                foreach (var typeDataSet in TypeDataStore.SearchModel(systemModel).AllTypeDataSets.Reverse())
                {
                    // Uses the fifth Tdnr part as the key for the weighing element. A Tdnr with
                    // fewer parts throws, which falls through to true.
                    var xp0333 = TypeDataStore.GetTypeDataElement(TypeDataElementType.Weighing, typeDataSet.Tdnr.Parts[4]).Commands.FirstOrDefault(c => c.StartsWith("XP0333"));
                    if (xp0333 != null)
                    {
                        return xp0333 != "XP0333 0";
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Builds one formatted result in fixed sections: general, instrument, settings, status and
        /// statistics, counters and activation counters. It then writes that result as a single
        /// record named after this type and the task. Missing values appear as the
        /// "Balance:NotReadable" key, or their line is dropped.
        /// </summary>
        public override void CreateRecord(string taskName)
        {
            try
            {
                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:GeneralTitle" });
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:LastServiceDate",
                    Value = LastServiceDate?.ToShortDateString()
                });
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:NextServiceDate",
                    Value = NextServiceDate?.ToShortDateString()
                });
                var nextBatteryChangeDate = NextBatteryChangeDate;
                // The battery line is added only when a date was read.
                if (nextBatteryChangeDate.HasValue)
                {
                    formattedResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:NextBatteryChangeDate",
                        Value = NextBatteryChangeDate?.ToShortDateString()
                    });
                }
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:ServiceTechnicianName",
                    Value = ServiceTechnicianName
                });
                formattedResult.AppendParameters(new MultipleValuesParameter
                {
                    Key = "Balance:ServiceProviderAddress",
                    Values = ServiceProviderAddress
                });
                formattedResult.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:BalanceMode",
                    Value = EnumToTranslatableKey.GetKey(BalanceMode)
                });
                // StatusFromBool appends the check result to the shown value; the Tdnr and serial
                // number lines below do the same.
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:InstrumentType",
                    Value = $"{ModelDesignation}{StatusFromBool(ModelDesignationIsOk)}"
                });
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:Tdnr",
                    Value = $"{Tdnr}{StatusFromBool(TdnrIsValid)}"
                });
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:SerialNumber",
                    Value = $"{SerialNumber}{StatusFromBool(SerialNumberIsOk)}"
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:CellId",
                    Value = CellId != null ? $"{CellId}{StatusFromBool(CellIdIsOk)}" : "Balance:NotReadable"
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:ProductionDate",
                    Value = ProductionInfo != null ? $"{ProductionInfo.ProductionDate.ToShortDateString()}" : "Balance:NotReadable"
                });
                // Each version pair is joined with a space, so ("Main", "1.2") becomes "Main 1.2".
                formattedResult.AppendParameters(new TranslatableMultipleValuesParameter
                {
                    Key = "Balance:PlatformInformation",
                    Values = SoftwareVersionList != null ? SoftwareVersionList.Select(item => $"{item.Item1} {item.Item2}").ToArray() : new[] { "Balance:NotReadable" }
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:FamilyCluster",
                    Value = ProductionInfo != null ? ProductionInfo.FamilyCluster : "Balance:NotReadable"
                });
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:MainPcbId",
                    Value = MainPcbId
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:ServiceMenu",
                    Value = ServiceMenuLock.HasValue ? EnumToTranslatableKey.GetKey(ServiceMenuLock) : "Balance:NotReadable"
                });
                formattedResult.AppendTitle(new Title { Key = "Balance:SettingsTitle" });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:StandardCalibrationWeight",
                    Value = StandardCalibrationWeight != null ? RecordHelper.FormatWeight(StandardCalibrationWeight, DefinitionUnit) : "Balance:NotReadable"
                });
                // The weighing settings are used without a null check, so this depends on
                // UpdateState having set WeighingSetting.
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:WeighingMode",
                    Value = EnumToTranslatableKey.GetKey(WeighingSetting.WeighingMode)
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:Environment",
                    Value = EnumToTranslatableKey.GetKey(WeighingSetting.EnvironmentMode)
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:AutoZero",
                    Value = EnumToTranslatableKey.GetKey(WeighingSetting.AutoZero)
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:Readability",
                    Value = EnumToTranslatableKey.GetKey(WeighingSetting.Readability)
                });
                formattedResult.AppendTitle(new Title { Key = "Balance:StatusAndStatisticsTitle" });
                // A factor of exactly 0 is left out just like a missing one.
                if (CsaCorrectionFactor.HasValue && CsaCorrectionFactor != 0)
                {
                    formattedResult.AppendParameter(new Parameter
                    {
                        Key = "Balance:CustomerStandardAdjustmentTitle",
                        Value = $"{CsaCorrectionFactor}"
                    });
                }
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:ProductionLinearization",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionLinearization)
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:StandardCalibration",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.StandardCalibration)
                });
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:ProductionCalibration",
                    Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionCalibration)
                });
                // Cleared by UpdateExclusionList when the type data rules out user adjustments.
                if (UserAdjustmentsAllowed)
                {
                    formattedResult.AppendParameter(new TranslatableParameter
                    {
                        Key = "Balance:UserCalibration",
                        Value = AdjustmentStateToKey(AdjustmentInfo?.UserCalibration)
                    });
                }
                AppendCounters(formattedResult);
                if (ApplicationActivationCounters != null)
                {
                    formattedResult.AppendTitle(new Title { Key = "Balance:ApplicationActivationCounters" });
                    foreach (var applicationActivationCounter in ApplicationActivationCounters)
                    {
                        formattedResult.AppendParameter(new Parameter
                        {
                            Key = EnumToTranslatableKey.GetKey(applicationActivationCounter.Application),
                            Value = $"{applicationActivationCounter.Activations}"
                        });
                    }
                }
                // Derived content is added last, and the record service is then called in the
                // order start, append, finish.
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
        /// Adds the counters heading, then one line for each counter that holds a value. The line
        /// is skipped when the balance rejected that request. Derived classes can override this to
        /// change the counter section.
        /// </summary>
        protected virtual void AppendCounters(FormattedResult formattedResult)
        {
            formattedResult.AppendTitle(new Title { Key = "Balance:Counters" });

            if (TotalNumberOfKeyPresses != null)
            {
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:TotalKeyPresses",
                    Value = TotalNumberOfKeyPresses
                });
            }

            if (TotalNumberOfBuiltInWeightMovements != null)
            {
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:TotalWeightMovements",
                    Value = TotalNumberOfBuiltInWeightMovements
                });
            }

            if (OperatingHoursSinceLastService != null)
            {
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:OperatingHoursSinceService",
                    Value = OperatingHoursSinceLastService
                });
            }

            if (TotalLoadWeighed != null)
            {
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:TotalLoadWeighed",
                    Value = TotalLoadWeighed
                });
            }

            if (TotalNumberOfWeighings != null)
            {
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:TotalNumberOfWeighings",
                    Value = TotalNumberOfWeighings
                });
            }

            if (OperatingHours != null)
            {
                // Shows only days and hours, for example "12 d : 5 h".
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:OperatingHours",
                    Value = $"{OperatingHours.Days} d : {OperatingHours.Hours} h"
                });
            }

            if (BacklightOperatingHours != null)
            {
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:BacklightOperatingHours",
                    Value = $"{BacklightOperatingHours.Days} d : {BacklightOperatingHours.Hours} h"
                });
            }

            if (PowerUpTime != null)
            {
                // Shows all four parts, for example "3 d : 4 h : 15 m : 9 s".
                formattedResult.AppendParameter(new Parameter
                {
                    Key = "Balance:PowerUpTime",
                    Value = $"{PowerUpTime.Days} d : {PowerUpTime.Hours} h : {PowerUpTime.Minutes} m : {PowerUpTime.Seconds} s"
                });
            }
        }
    }
}
