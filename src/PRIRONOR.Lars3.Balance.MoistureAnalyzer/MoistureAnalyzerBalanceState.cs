/*
 * Gathers diagnostic data from a moisture analyzer balance and writes it out as a service record.
 * UpdateState first runs the base update, then reads each value in turn from the modular balance,
 * built-in weights, maintenance info, type data store and statistics services. Each read has its
 * own try block, so a failed read leaves null or false and the later reads still run. CreateRecord
 * turns these cached properties into a FormattedResult of titles and parameters and hands it to
 * the record service, so UpdateState must run first. Inside UpdateState the order matters: the
 * Tdnr checks rely on designations, Tdnrs and MainPcbId read earlier in the same pass.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
	/// <summary>
	/// Extends BalanceState with terminal and bridge identification, statistics counters and record
	/// layout for moisture analyzer models.
	/// </summary>
	public class MoistureAnalyzerBalanceState : BalanceState
	{
		#region Private Fields

		/// <summary>
		/// One logger shared by all instances; it reports a failed heater info read and any
		/// exception from record creation.
		/// </summary>
		private static readonly ILogger Logger = new Logger();

		/// <summary>
		/// Together with the other services below, it is checked for null in the constructor and
		/// not reassigned afterwards. UpdateState queries these services, and CreateRecord uses
		/// only the record service.
		/// </summary>
		private readonly IBalanceStatistics _balanceStatistics;
		private readonly IRecordService _recordService;
		private readonly IBuiltInWeights _builtInWeights;
		private readonly IModularBalanceModelDecomposer _modelDecomposer;
		private readonly IModularBalance _modularBalance;

		#endregion

		#region Public Properties

		public bool HasInclinationSensor { get; private set; }

		public bool HasBuiltInWeights { get; private set; }

		public bool HasAutomatedDoor { get; private set; }

		public bool IsApprovedModel { get; private set; }

		/// <summary>
		/// True only when the balance has built-in weights and is not an approved model. For
		/// example, built-in weights with an approved model gives false. This controls both the
		/// device info exclusion in UpdateState and the UserCalibration line in the record.
		/// </summary>
		public bool HasUserSensitivity
		{
			get { return HasBuiltInWeights && !IsApprovedModel; }
		}

		public DateTime? NextBatteryChangeDate { get; private set; }

		public string BridgeModelDesignation { get; private set; }

		public bool BridgeModelIsOk
		{
			// Compares the bridge designation read from the device with the one the decomposer
			// derives from the DSM device's model name. When DsmDevice is null, the decomposer
			// receives null.
			get { return BridgeModelDesignation == _modelDecomposer.GetBridgeModelByBalanceModel(DsmDevice?.ModelName); }
		}

		public string TerminalModelDesignation { get; private set; }

		public bool TerminalModelIsOk
		{
			get { return TerminalModelDesignation == _modelDecomposer.GetTerminalModelByBalanceModel(DsmDevice?.ModelName); }
		}

		public Tdnr TerminalTdnr { get; private set; }

		public bool TerminalTdnrIsValid { get; private set; }

		public Tdnr BridgeTdnr { get; private set; }

		public bool BridgeTdnrIsValid { get; private set; }

		public string TerminalSerialNumber { get; private set; }

		public string BridgeSerialNumber { get; private set; }

		public bool BridgeSerialNumberIsOk
		{
			// When DsmDevice is null, the right side is null, so any bridge serial that was read
			// compares unequal and gives false.
			get { return BridgeSerialNumber == DsmDevice?.SerialNumber; }
		}

		public string TerminalSoftwareVersion { get; private set; }

		public string BridgeSoftwareVersion { get; private set; }

		public string TerminalDataMemoryBadBlocks { get; private set; }

		public ServiceMenuLock? ServiceMenuLock { get; private set; }

		public string ServiceCounter { get; private set; }

		/// <summary>
		/// Name and value pairs; CreateRecord prints each pair as "Item1 Item2". It stays null when
		/// the device does not support the read or the read fails.
		/// </summary>
		public Tuple<string, string>[] MacAddress { get; set; }

		/// <summary>
		/// Tells a failed read apart from a model that does not support the MAC address read; both
		/// leave MacAddress null.
		/// </summary>
		public bool IsMacAddressNotReadable { get; set; }

		public WeighingSetting WeighingSetting { get; private set; }

		public string TotalMovementsOfBuiltInWeight { get; private set; }

		public string TotalLoadedWeight { get; private set; }

		public string TotalNumberOfWeighings { get; private set; }

		public HeaterOperatingInfo HeaterOperatingInfo { get; private set; }

		public DoorCyclesInfo DoorCyclesInfo { get; private set; }

		/// <summary>
		/// True while the current BalanceMode differs from the mode the modular balance is
		/// switching to.
		/// </summary>
		public bool IsModeSwitching { get { return BalanceMode != _modularBalance.TargetBalanceMode; } }

		/// <summary>
		/// Set by callers. When true, UpdateState waits 3 seconds before reading, and UpdateState
		/// does not clear it.
		/// </summary>
		public bool IsExitingServiceMode;

		#endregion

		#region Public Constructors

		/// <summary>
		/// The core, balance, maintenance info, decomposer and type data store go to the base
		/// class. The decomposer is also kept here for the bridge and terminal model checks.
		/// </summary>
		public MoistureAnalyzerBalanceState(PRIRONOR.Lars3.ICore core, IBalance balance, IBalanceStatistics balanceStatistics,
			IRecordService recordService, IBuiltInWeights builtInWeights,
			IBalanceMaintenanceInfo balanceMaintenanceInfo,
			IModularBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore, IModularBalance modularBalance)
			: base(core, balance, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
		{
			// Each null dependency throws before any field is assigned, so a constructed instance
			// always holds all five services.
			if (balanceStatistics == null)
			{
				throw new ArgumentException("balanceStatistics");
			}

			if (recordService == null)
			{
				throw new ArgumentException("recordService");
			}

			if (builtInWeights == null)
			{
				throw new ArgumentNullException("builtInWeights");
			}

			if (modelDecomposer == null)
			{
				throw new ArgumentException("modelDecomposer");
			}

			if (modularBalance == null)
			{
				throw new ArgumentException("modularBalance");
			}

			_balanceStatistics = balanceStatistics;
			_recordService = recordService;
			_builtInWeights = builtInWeights;
			_modelDecomposer = modelDecomposer;
			_modularBalance = modularBalance;
		}

		#endregion

		#region Public Methods

		public override async Task UpdateState(CancellationToken cancellationToken)
		{
			// Wait because some parameters are not available right after leaving service menu
			if (IsExitingServiceMode)
			{
				// This delay is outside any try block, so a cancelled token ends UpdateState with
				// an exception before any read. Cancellation during a later read is caught like
				// any other failure and becomes a default value.
				await Task.Delay(3000, cancellationToken);
			}

			try
			{
				// A failure in the base update is ignored so the moisture analyzer specific reads
				// below still run.
				await base.UpdateState(cancellationToken);
			}
			catch (Exception)
			{
				// Silently continue
			}

			// Each of these three reads falls back to false when it fails, so the later
			// properties are still updated.
			try
			{
				HasAutomatedDoor = await _modularBalance.HasAutomatedDoor(cancellationToken);
			}
			catch (Exception)
			{
				HasAutomatedDoor = false;
			}

			try
			{
				HasBuiltInWeights = await _builtInWeights.GetIfHasBuiltInWeights(cancellationToken);
			}
			catch (Exception)
			{
				HasBuiltInWeights = false;
			}

			try
			{
				var inclinationState = await _modularBalance.GetInclinationState(cancellationToken);
				// Any state other than NotAvailable, including an error or tilted state, counts as
				// a sensor being present.
				HasInclinationSensor = inclinationState != InclinationState.NotAvailable;
			}
			catch (Exception)
			{
				HasInclinationSensor = false;
			}

			try
			{
				// HasUserSensitivity depends on HasBuiltInWeights, so this block must stay after
				// the built-in weights read. If this call throws, IsApprovedModel keeps its value
				// from the previous update and the exclusion list is left unchanged.
				IsApprovedModel = await Balance.IsApprovedModel(cancellationToken);

				if (!HasUserSensitivity)
				{
					// remove UserSensityAdjustment from the adjustment list popup
					Core.Context.DeviceInfoExclusionList.ClearAllExclusions();
					// All earlier exclusions are cleared first, so this one ends up as the only
					// entry. When user sensitivity is available, the list is not touched here.
					Core.Context.DeviceInfoExclusionList.AddExclusion(
						Text.ExternalUserSensitivityAdjustmentTitle);
				}
			}
			catch (Exception)
			{
				// Silently continue
			}

			try
			{
				NextBatteryChangeDate = await BalanceMaintenanceInfo.GetNextBatteryChangeDate(cancellationToken);
			}
			catch (Exception)
			{
				NextBatteryChangeDate = null;
			}

			try
			{
				TerminalModelDesignation = await _modularBalance.GetTerminalModelDesignationAsync(cancellationToken);
			}
			catch (Exception)
			{
				TerminalModelDesignation = null;
			}

			try
			{
				BridgeModelDesignation = await _modularBalance.GetBridgeModelDesignationAsync(cancellationToken);
			}
			catch (Exception)
			{
				BridgeModelDesignation = null;
			}

			try
			{
				TerminalTdnr = await _modularBalance.GetTerminalTdnrAsync(cancellationToken);
			}
			catch (Exception)
			{
				TerminalTdnr = null;
			}

			try
			{
				// Keeps one type data set per Tdnr for the terminal model read above and checks
				// whether the read Tdnr is among them. A null designation or Tdnr, or any
				// exception from the search, ends with false.
				var typeDataSets =
					TypeDataStore.SearchModel(TerminalModelDesignation).AllTypeDataSets
						.GroupBy(o => o.Tdnr).Select(group => group.First()).ToList();
				TerminalTdnrIsValid = typeDataSets.Any(set => set.Tdnr == TerminalTdnr);
			}
			catch (Exception)
			{
				TerminalTdnrIsValid = false;
			}

			try
			{
				// Read before the bridge Tdnr check, because that check filters the type data sets
				// by this hardware id.
				MainPcbId = await Balance.GetHardwareIdentification(cancellationToken);
			}
			catch (Exception)
			{
				MainPcbId = null;
			}

			try
			{
				BridgeTdnr = await _modularBalance.GetBridgeTdnrAsync(cancellationToken);
			}
			catch (Exception)
			{
				BridgeTdnr = null;
			}

			try
			{
				// Unlike the terminal check, this one considers only the type data sets matching
				// the main PCB hardware id. If the id or designation could not be read, any
				// resulting exception gives false.
				var typeDataSets =
					TypeDataStore.SearchModel(BridgeModelDesignation).TypeDataSetsByHwId(MainPcbId)
						.GroupBy(o => o.Tdnr).Select(group => group.First()).ToList();
				BridgeTdnrIsValid = typeDataSets.Any(set => set.Tdnr == BridgeTdnr);
			}
			catch (Exception)
			{
				BridgeTdnrIsValid = false;
			}

			try
			{
				TerminalSerialNumber = await _modularBalance.GetTerminalSerialNumberAsync(cancellationToken);
			}
			catch (Exception)
			{
				TerminalSerialNumber = null;
			}

			try
			{
				BridgeSerialNumber = await _modularBalance.GetBridgeSerialNumberAsync(cancellationToken);
			}
			catch (Exception)
			{
				BridgeSerialNumber = null;
			}

			try
			{
				TerminalSoftwareVersion = await _modularBalance.GetTerminalSoftwareVersionAsync(cancellationToken);
			}
			catch (Exception)
			{
				TerminalSoftwareVersion = null;
			}


			try
			{
				BridgeSoftwareVersion = await _modularBalance.GetBridgeSoftwareVersionAsync(cancellationToken);
			}
			catch (Exception)
			{
				BridgeSoftwareVersion = null;
			}


			try
			{
				TerminalDataMemoryBadBlocks = await _modularBalance.GetTerminalMemoryBadDataBlocks(cancellationToken);
			}
			catch (Exception)
			{
				TerminalDataMemoryBadBlocks = null;
			}

			try
			{
				ServiceCounter = await _modularBalance.GetServiceCounter(cancellationToken);
			}
			catch (Exception)
			{
				ServiceCounter = null;
			}

			try
			{
				ServiceMenuLock = await _modularBalance.GetServiceMenuLockAsync(cancellationToken);
			}
			catch (Exception)
			{
				ServiceMenuLock = null;
			}

			// Reset before every read so the flag describes only the current update.
			IsMacAddressNotReadable = false;
			try
			{
				// A SyntaxErrorException means the device does not offer this read, so the flag
				// stays false. Any other exception marks the address as unreadable.
				MacAddress = await _modularBalance.GetMacAddressAsync(cancellationToken);
			}
			catch (SyntaxErrorException)
			{
				// Mac address is only available for hx scale products
				MacAddress = null;
			}
			catch (Exception)
			{
				IsMacAddressNotReadable = true;
				MacAddress = null;
			}

			try
			{
				var condition = await Balance.GetBalanceCondition(cancellationToken);
				// If the condition read throws, WeighingSetting becomes null. The settings section
				// of CreateRecord then reports these settings as not readable.
				WeighingSetting = condition.WeighingSetting;
			}
			catch (Exception)
			{
				WeighingSetting = null;
			}

			try
			{
				TotalMovementsOfBuiltInWeight =
					await _balanceStatistics.GetTotalNumberOfBuiltInWeightMovementsAsync(cancellationToken);
			}
			catch (Exception)
			{
				TotalMovementsOfBuiltInWeight = null;
			}

			try
			{
				TotalLoadedWeight =
					await _balanceStatistics.GetTotalLoadWeighedAsync(cancellationToken);
			}
			catch (Exception)
			{
				TotalLoadedWeight = null;
			}

			try
			{
				TotalNumberOfWeighings =
					await _balanceStatistics.GetTotalNumberOfWeighingsAsync(cancellationToken);
			}
			catch (Exception)
			{
				TotalNumberOfWeighings = null;
			}

			try
			{
				// This is the only failed read that is logged, and only at debug level.
				HeaterOperatingInfo = await _balanceStatistics.GetHeaterOperatingInfoAsync(cancellationToken);
			}
			catch (Exception)
			{
				HeaterOperatingInfo = null;
				Logger.Debug("HeaterOperatingInfo could not read out");
			}

			try
			{
				DoorCyclesInfo = await _balanceStatistics.GetDoorCyclesInfoAsync(cancellationToken);
			}
			catch (Exception)
			{
				DoorCyclesInfo = null;
			}
		}

		/// <summary>
		/// Builds the record only from the properties cached by UpdateState. Any exception is
		/// logged and not rethrown. For example, a null ModelDesignation throws at the first
		/// StartsWith, so the record service is never started.
		/// </summary>
		public override void CreateRecord(string taskName)
		{
			try
			{
				var recordResult = new FormattedResult();
				recordResult.AppendTitle(new Title { Key = "Balance:GeneralTitle" });
				recordResult.AppendParameter(new Parameter { Key = "Balance:LastServiceDate",
					Value = LastServiceDate?.ToShortDateString() });
				recordResult.AppendParameter(new Parameter { Key = "Balance:NextServiceDate",
					Value = NextServiceDate?.ToShortDateString() });

				// Models whose designation starts with "HE" leave out the battery date here and
				// the terminal lines further down.
				if (!ModelDesignation.StartsWith("HE"))
				{
					// Battery isn't relevant for MAHTC
					recordResult.AppendParameter(new Parameter
					{
						Key = "Balance:NextBatteryChangeDate",
						Value = NextBatteryChangeDate?.ToShortDateString()
					});
				}

				recordResult.AppendParameter(new Parameter { Key = "Balance:ServiceTechnicianName",
					Value = ServiceTechnicianName });
				// The address block is left out entirely when there are no lines, instead of being
				// printed empty.
				if (ServiceProviderAddress.Length != 0)
				{
					recordResult.AppendParameters(new MultipleValuesParameter
					{
						Key = "Balance:ServiceProviderAddress",
						Values = ServiceProviderAddress
					});
				}

				recordResult.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:BalanceMode",
					Value = EnumToTranslatableKey.GetKey(BalanceMode)
				});
				recordResult.AppendParameter(new Parameter
				{
					Key = "Balance:InstrumentType",
					Value = ModelDesignation + StatusFromBool(ModelDesignationIsOk)
				});
				// TranslatableParameter is used so the "Balance:NotReadable" fallback key can be
				// translated. A read value gets the status suffix from StatusFromBool for its
				// check.
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "DaVinci:BridgeType",
					Value = BridgeModelDesignation != null ? (BridgeModelDesignation + StatusFromBool(BridgeModelIsOk)) :
						"Balance:NotReadable"
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "DaVinci:BridgeTdnr",
					Value = BridgeTdnr != null ? (BridgeTdnr + StatusFromBool(BridgeTdnrIsValid)) :
						"Balance:NotReadable"
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "DaVinci:BridgeSerialNumber",
					Value = BridgeSerialNumber != null ? (BridgeSerialNumber + StatusFromBool(BridgeSerialNumberIsOk)) :
						"Balance:NotReadable"
				});

				if (!ModelDesignation.StartsWith("HE"))
				{
					// Terminal isn't relevant for MAHTC
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "DaVinci:TerminalType",
						Value = TerminalModelDesignation != null ?
												(TerminalModelDesignation + StatusFromBool(TerminalModelIsOk)) :
												"Balance:NotReadable"
					});
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "DaVinci:TerminalTdnr",
						Value = TerminalTdnr != null ? (TerminalTdnr + StatusFromBool(TerminalTdnr.IsValidProductTdnr)) :
							"Balance:NotReadable"
					});
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "DaVinci:TerminalSerialNumber",
						Value = TerminalSerialNumber != null ? (TerminalSerialNumber +
												StatusFromBool(!string.IsNullOrEmpty(TerminalSerialNumber))) :
												"Balance:NotReadable"
					});
					recordResult.AppendParameter(new Parameter
					{
						Key = "Balance:TerminalDataMemoryBadBlocks",
						Value = TerminalDataMemoryBadBlocks
					});
				}

				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:CellId",
					Value = CellId != null ? (CellId + StatusFromBool(CellIdIsOk)) : "Balance:NotReadable"
				});
				// The production date is printed only when ProductionInfo was read; otherwise the
				// fallback key is used.
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:ProductionDate",
					Value = ProductionInfo == null ? "Balance:NotReadable" : ProductionInfo.ProductionDate.ToShortDateString()
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:ServiceCounter",
					Value = ServiceCounter ?? "Balance:NotReadable"
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:BridgeSoftwareVersion", Value = BridgeSoftwareVersion ?? "Balance:NotReadable"
				});

				if (!ModelDesignation.StartsWith("HE"))
				{
					// Terminal isn't relevant for MAHTC
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "Balance:TerminalSoftwareVersion",
						Value = TerminalSoftwareVersion ?? "Balance:NotReadable"
					});
				}

				// Each pair becomes one line. For example, ("Bridge", "1.2") becomes "Bridge 1.2".
				// A missing list gives a single NotReadable line.
				recordResult.AppendParameters(new TranslatableMultipleValuesParameter
				{
					Key = "Balance:PlatformInformation",
					Values =
						SoftwareVersionList != null
							? SoftwareVersionList.Select(item => item.Item1 + " " + item.Item2).ToArray()
							: new[] {"Balance:NotReadable"}
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:FamilyCluster",
					Value = ProductionInfo != null ? ProductionInfo.FamilyCluster : "Balance:NotReadable"
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:MainPcbId",
					Value = MainPcbId ?? "Balance:NotReadable"
				});
				// The lock state is turned into a translatable key only when it was read.
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:ServiceMenu",
					Value = ServiceMenuLock != null ? EnumToTranslatableKey.GetKey(this.ServiceMenuLock) : "Balance:NotReadable"
				});
				// The MAC lines appear only when at least one pair was read. Both unsupported and
				// unreadable addresses leave MacAddress null, so either case simply omits the
				// block.
				if (MacAddress != null && MacAddress.Length != 0)
				{
					// MacAddress is only available for HX type scales
					recordResult.AppendParameters(new MultipleValuesParameter
					{
						Key = "MoistureAnalyzer:MacAddress",
						Values =
							MacAddress != null
								? MacAddress.Select(item => item.Item1 + " " + item.Item2).ToArray()
								: new[] {"Balance:NotReadable"}
					});
				}
				// StandardCalibrationWeight is formatted in the balance's definition unit.
				recordResult.AppendTitle(new Title { Key = "Balance:SettingsTitle" });
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:StandardCalibrationWeight",
					Value = StandardCalibrationWeight != null
						? RecordHelper.FormatWeight(StandardCalibrationWeight, DefinitionUnit)
						: "Balance:NotReadable"
				});
				// Both settings lines fall back to NotReadable when the balance condition read
				// failed in UpdateState.
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:Environment",
					Value = WeighingSetting != null ? EnumToTranslatableKey.GetKey(WeighingSetting.EnvironmentMode) : "Balance:NotReadable"
				});
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:AutoZero",
					Value = WeighingSetting != null ? EnumToTranslatableKey.GetKey(WeighingSetting.AutoZero) : "Balance:NotReadable"
				});
				recordResult.AppendTitle(new Title { Key = "Balance:StatusAndStatisticsTitle" });
				recordResult.AppendTitle(new Title { Key = "Balance:Adjustments" });
				// AdjustmentInfo may be null, in which case AdjustmentStateToKey receives null.
				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:ProductionLinearization",
					Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionLinearization)
				});
				if (HasBuiltInWeights)
				{
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "Balance:StandardCalibration",
						Value = AdjustmentStateToKey(AdjustmentInfo?.StandardCalibration)
					});
				}

				recordResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:ProductionCalibration",
					Value = AdjustmentStateToKey(AdjustmentInfo?.ProductionCalibration)
				});

				if (HasUserSensitivity)
				{
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "Balance:UserCalibration",
						Value = AdjustmentStateToKey(AdjustmentInfo?.UserCalibration)
					});
				}

				// This applies only to "HX" models. If AdjustmentInfo is not the moisture analyzer
				// subtype, the cast yields null. Because null is not equal to NotAvailable, the
				// line is still added, with AdjustmentStateToKey receiving null.
				if (ModelDesignation.StartsWith("HX")
					&& (AdjustmentInfo as MoistureAnalyzer.AdjustmentInfo)?.InclinationSensor != AdjustmentState.NotAvailable)
				{
					recordResult.AppendParameter(new TranslatableParameter
					{
						Key = "MoistureAnalyzer:InclinationSensor",
						Value = AdjustmentStateToKey((AdjustmentInfo as MoistureAnalyzer.AdjustmentInfo)?.InclinationSensor)
					});
				}

				// The Counters title is added only when the built-in weight or heater lines below
				// will follow it.
				if (HasBuiltInWeights || HeaterOperatingInfo != null)
				{
					recordResult.AppendTitle(new Title {
						Key = "Balance:Counters"
					});
				}

				if (HasBuiltInWeights)
				{
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:TotalLoadedWeight",
						Value = TotalLoadedWeight
					});
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:TotalNumberOfWeighings",
						Value = TotalNumberOfWeighings
					});
				}

				if (HeaterOperatingInfo != null)
				{
					// Prints the Hours and Minutes parts of OperatingTime. For example, 5 and 30
					// produce "5 h : 30 m".
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:HeaterOperatingHours",
						Value = $"{HeaterOperatingInfo.OperatingTime.Hours} h : {HeaterOperatingInfo.OperatingTime.Minutes} m"
					});
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:HeaterOperatingSince",
						Value = HeaterOperatingInfo.OperatingSince.ToShortDateString()
					});
				}

				if (HasBuiltInWeights)
				{
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:TotalMovementsOfBuiltInWeight",
						Value = TotalMovementsOfBuiltInWeight
					});
				}

				if (HasAutomatedDoor && DoorCyclesInfo != null)
				{
					// HasAutomatedDoor does not guarantee DoorCyclesInfo was read; when the read
					// failed it is null and the door lines are left out.
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:DoorCyclesTotal",
						Value = DoorCyclesInfo.Total.ToString()
					});
					recordResult.AppendParameter(new Parameter
					{
						Key = "MoistureAnalyzer:DoorCyclesSince",
						Value = DoorCyclesInfo.OperatingSince.ToShortDateString()
					});
				}

				// Extra content is added last. Passing by ref lets the callee replace the result
				// object before it is stored.
				AddI14ContentToRecord(ref recordResult);

				// The record is named after the runtime type, receives this single part, and is
				// closed under the given task name, in that order.
				_recordService.StartRecord(GetType().FullName);
				_recordService.AppendPart(recordResult);
				_recordService.FinishRecord(taskName);
			}
			catch (Exception exception)
			{
				Logger.Error("Record creation threw an exception", exception);
			}
		}

		#endregion
	}
}
