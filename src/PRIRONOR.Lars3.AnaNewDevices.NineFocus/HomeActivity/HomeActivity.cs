/*
 * Drives the home screen for a connected instrument. After initialization it follows core state
 * changes, and whenever the core is Connected and IsUpdated is false, UpdateContent cancels and
 * cleans up device communication, then reads the instrument info and module overview. It then
 * hides device-info groups for module types that are absent, refreshes the last service date and
 * the status statistics, and publishes them to the shared core context. IsUpdated is the gate for
 * reloading: it is cleared to force a reload and set once a pass completes. A Base:Connect record
 * is written once per instance, and a Base:Disconnect record is written when the closing handler
 * runs while the core is Connected.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using PRIRONOR.Lars3.Activity;
	using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
	using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
	using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
	using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
	using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
	using PRIRONOR.Lars3.Balance.Properties;
	using PRIRONOR.Lars3.DSM;
	using PRIRONOR.Lars3.Logging;
	using ServiceInterface;
	using Logger = PRIRONOR.Lars3.Logging.Logger;
	using Property = PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties.NineFocusText; 
	
	using PRIRONOR.Lars3.Record;

	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using ArgumentNullException = System.ArgumentNullException;
	using EventArgs = System.EventArgs;

	/// <summary>
	/// Home activity which contains all information such as active device, services,etc.
	/// </summary>
	/// <seealso cref="PRIRONOR.Lars3.Activity.BaseActivity" />
	public class HomeActivity : BaseActivity
	{
		private readonly ICore _core;
		private readonly IDeviceCommunication _deviceCommunication;
		private readonly IRecordService _recordService;
		/// <summary>
		/// Set after the first Base:Connect attempt and never cleared, so later updates of this
		/// instance write no further connect record.
		/// </summary>
		private bool _connectRecordCreated;
		private List<INineFocusModuleDefinition> _systemOverview = new List<INineFocusModuleDefinition>();
		private static readonly ILogger Logger = new Logger();
		private IInstrumentInfo _instrumentInfo;
		private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
		private bool _isUpdated;

		/// <summary>
		/// Built in the constructor and filled by InitializeDevice during UpdateContent;
		/// CreateRecord and the additional info dictionary read it afterwards.
		/// </summary>
		public readonly StatusAndStatistics SettingsStatusAndStats;


		/// <summary>
		/// Gets the name of the shown activity
		/// </summary>
		/// <value>
		/// The name of the shown activity
		/// </value>
		public override string Name
		{
			get { return ""; }
		}


		/// <summary>
		/// Read once in the constructor from the core context; later changes to the context's
		/// device are not seen. ModelDesignationIsOk compares the instrument Type with this
		/// device's ModelName by plain string equality, so when both are missing the result is
		/// true.
		/// </summary>
		private IDsmDevice _dsmDevice { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is connected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
		/// </value>
		public bool IsConnected => _core.CoreState == CoreState.Connected;

		/// <summary>
		/// Models the designation is mismatched occrured
		/// </summary>
		/// <value>
		/// The model designation is mismatched occrured
		/// </value>
		public bool? ModelDesignationIsOk => InstrumentInfo?.Type == _dsmDevice?.ModelName;

		/// <summary>
		/// Gets the system overview.
		/// </summary>
		/// <value>
		/// The system overview.
		/// </value>
		public List<INineFocusModuleDefinition> SystemOverview
		{
			get { return _systemOverview; }
			set
			{
				_systemOverview = value;
				// Raised on every assignment, even of the same list; the view model answers any
				// property change of this activity by re-raising all of its own properties.
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets the instrument information.
		/// </summary>
		/// <value>
		/// The instrument information.
		/// </value>
		public IInstrumentInfo InstrumentInfo
		{
			get { return _instrumentInfo; }
			set
			{
				_instrumentInfo = value;
				RaisePropertyChanged();
			}
		}


		/// <summary>
		/// Gets a value indicating whether this instance is updated.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is updated; otherwise, <c>false</c>.
		/// </value>
		public bool IsUpdated
		{
			get { return _isUpdated; }
			private set
			{
				_isUpdated = value;
				// Private setter: only UpdateDeviceList, CheckCoreState, OnActivateAsync and
				// UpdateContent change the flag.
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HomeActivity" /> class.
		/// </summary>
		/// <param name="core">The core.</param>
		/// <param name="deviceCommunication">Communication with devices</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if <br />
		/// No <paramref name="core"/> is supplied <br />
		/// No <paramref name="deviceCommunication"/> is supplied
		/// </exception>
		public HomeActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, NineFocusBaseModuleManager nineFocusBaseModuleManager)
		{
			if (core == null)
			{
				throw new ArgumentNullException(nameof(core));
			}
			if (deviceCommunication == null)
			{
				throw new ArgumentNullException(nameof(deviceCommunication));
			}
			if (recordService == null)
			{
				throw new ArgumentNullException(nameof(recordService));
			}

			_core = core;
			// Hands ClosingHandler to the core context; the handler writes a disconnect record
			// only if the core is still Connected when it is called.
			_core.Context.ClosingHandler = ClosingHandler;
            _deviceCommunication = deviceCommunication;
			_recordService = recordService;
			_dsmDevice = core.Context?.DsmDevice;
			_nineFocusBaseModuleManager = nineFocusBaseModuleManager;

			// Takes the same device communication, so the statistics read the device that this
			// activity loads.
			SettingsStatusAndStats = new StatusAndStatistics(_deviceCommunication);
		}

        private async Task ClosingHandler(System.Threading.CancellationToken cancellationToken)
        {
			if (_core.CoreState == CoreState.Connected)
			{
				CreateRecord("Base:Disconnect");
			}

			// Awaiting an already completed task adds no delay.
			await Task.FromResult(0);
        }

        /// <summary>
        /// Refreshes the list of available devices
        /// </summary>
        public void UpdateDeviceList()
		{
			// Clearing the flag first means the next Connected state handled by CheckCoreState
			// reloads content instead of skipping it.
			IsUpdated = false;
			_core.UpdateCoreState();
		}

		/// <summary>
		/// As an async void event handler, any exception would not reach the code that raised the
		/// event, so it is logged here.
		/// </summary>
		private async void _core_CoreStateChanged(object sender, EventArgs e)
		{
            try
            {
				await CheckCoreState();
			}
			catch (Exception eee)
            {
                Logger.Error(eee);
            }
		}

		private async Task CheckCoreState()
		{
			if (_core.CoreState == CoreState.Connected)
			{
				try
				{
					// Reloads only while not updated. Once UpdateContent succeeds IsUpdated is
					// true, so a further Connected notification caused by the UpdateCoreState call
					// below passes through without reloading.
					if (IsUpdated == false)
					{
						await UpdateContent(CancellationTokenSource.Token);
						_core.UpdateCoreState();
					}
				}
				catch (Exception eee)
				{
					IsUpdated = false;
					Logger.Error("Updating content threw an exception", eee);
				}

				// Raised whether or not the reload succeeded, so bindings on IsConnected refresh
				// on every Connected notification.
				RaisePropertyChanged("IsConnected");
			}
		}

		protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
		{
			// Subscribed here and removed in OnDeactivate, so state changes are followed only from
			// initialization until the first deactivation, unless initialization runs again.
			_core.CoreStateChanged += _core_CoreStateChanged;

			await base.OnInitializeAsync(cancellationToken);
		}

		/// <summary>
		/// Updates the content
		/// </summary>
		/// <returns></returns>
		protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
		{
			try
			{
				// The one-second wait and the reload share cancellationToken; a cancellation lands
				// in the catch below, which logs it and leaves IsUpdated false.
				await Task.Delay(1000, cancellationToken);
				if (_core.CoreState == CoreState.Connected)
				{
					// Forces a full reload on each activation while connected, even if content was
					// loaded before.
					IsUpdated = false;
					await UpdateContent(cancellationToken);
				}
			}
			catch (Exception eee)
			{
				IsUpdated = false;
				Logger.Error("Updating content threw an exception", eee);
			}
		}

		protected override void OnDeactivate()
		{
			_core.CoreStateChanged -= _core_CoreStateChanged;
		}

		public async Task UpdateContent(System.Threading.CancellationToken cancellationToken)
		{
			Logger.Debug("Starting home activity content update");
			try
			{
				// Any exception from the delays, cancel or cleanup is swallowed so that the load
				// below still runs. CancelAsync and CleanUpAsync use the base
				// CancellationTokenSource token, not the token passed in.
				await Task.Delay(100, cancellationToken);

				try
				{
					// Wrapped on its own so that a failing cancel does not skip CleanUpAsync.
					await _deviceCommunication.CancelAsync(CancellationTokenSource.Token);
				}
				catch (Exception)
				{
				}
				await Task.Delay(200, cancellationToken);
				await _deviceCommunication.CleanUpAsync(CancellationTokenSource.Token);

				await Task.Delay(500, cancellationToken);
			}
			catch (Exception)
			{
			}

			try
			{
				// When already updated, as for a refresh from the view model after a load, only
				// the cancel, cleanup and delays above run before the flag is set again.
				if (IsUpdated == false)
				{
					InstrumentInfo = await _deviceCommunication.GetInstrumentInfoAsync(cancellationToken);
					// Needs InstrumentInfo from the previous line, so these two calls must stay in
					// this order.
					SystemOverview = await _nineFocusBaseModuleManager.GetModulesOverViewAsync(InstrumentInfo, cancellationToken);

					// Exclusions are rebuilt from scratch on each load, so groups for a module
					// that was attached since the last load are shown again.
					_core.Context.DeviceInfoExclusionList.ClearAllExclusions();

					// The calibration and adjustment groups are hidden only when no optional
					// module and none of the four module types AmmCond, SbDesCond, AmmPhRedoxIon
					// and SbDesPhRedox is connected. For example, with only AmmCond attached both
					// groups stay visible, while the AmmPhRedoxIon, SbPhRedox, SbCond and DoCap
					// keys below are excluded.
					if (_nineFocusBaseModuleManager.IsOptionalModuleConnected() == false &&
						_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.AmmCond) == false &&
						_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.SbDesCond) == false &&
						_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.AmmPhRedoxIon) == false &&
						_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.SbDesPhRedox) == false)
					{
						_core.Context.DeviceInfoExclusionList.AddExclusion(NineFocusText.CalibrationsGroupTitle);
						_core.Context.DeviceInfoExclusionList.AddExclusion(NineFocusText.AdjustmentsGroupTitle);
					}
					if (_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.AmmCond) == false)
					{
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:AmmCondTestTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:AmmCondCalibrationTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:AmmCondAdjustmentTitle");
					}
					if (_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.AmmPhRedoxIon) == false)
					{
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:AmmPhRedoxIonTestTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:AmmPhRedoxIonAdjustmentTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:AmmPhRedoxIonCalibrationTitle");
					}
					if (_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.SbDesPhRedox) == false)
					{
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:SbPhRedoxTestTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:SbPhRedoxCalibrationTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:SbPhRedoxAdjustmentTitle");
					}
					if (_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.SbDesCond) == false)
					{
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:SbCondTestTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:SbCondCalibrationTitle");
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:SbCondAdjustmentTitle");
					}
					if (_nineFocusBaseModuleManager.IsModuleTypeConnected(ModuleType.DoSensorDes) == false)
					{
						_core.Context.DeviceInfoExclusionList.AddExclusion("NineFocus:DoCapVerificationTitle");
					}

					// Runs before InitializeDevice, so a date written here is already on the
					// device when the statistics are initialized.
					await UpdateLastServiceDate(cancellationToken);
					await SettingsStatusAndStats.InitializeDevice(cancellationToken);

					// Called last so the published dictionary holds the freshly loaded info and
					// overview.
					SetAdditionalInfo();
				}
				IsUpdated = true;
			}
			catch (CommandFailedException)
			{
				try
				{
					// On a failed command the device is disconnected unless the core is already
					// Disconnected; disconnect errors are ignored. Exceptions of any other type
					// leave this method at once and skip the connect record below.
					if (_core.CoreState != CoreState.Disconnected)
					{
						await _deviceCommunication.DisconnectAsync(cancellationToken);
					}
				}
				catch (Exception)
				{
				}
				IsUpdated = false;
			}
			// Also reached after a CommandFailedException, using whatever InstrumentInfo is set.
			// CreateRecord logs and swallows its own failures, so the flag is set whether or not a
			// record was stored.
			if (_connectRecordCreated == false)
			{
				CreateRecord("Base:Connect");
				_connectRecordCreated = true;
			}
		}

		private async Task UpdateLastServiceDate(System.Threading.CancellationToken cancellationToken)
		{
			// The stored value is unboxed straight to DateTime. Its date part is compared with
			// today's local date, and the current UTC time is written only when they differ. For
			// example, a value from yesterday is overwritten, and one from today is left
			// unchanged.
			DateTime lastServiceDate = (DateTime) await _deviceCommunication.GetProperty(cancellationToken, NineFocusConstants.LastServiceDatePropertyAddress);

			if (lastServiceDate.Date != DateTime.Now.Date)
			{
				await _deviceCommunication.SetProperty(cancellationToken, NineFocusConstants.LastServiceDatePropertyAddress, DateTime.UtcNow);
			}

			// Throws if the token is already cancelled, and otherwise completes at once.
			await Task.Delay(0, cancellationToken);
		}

		private void CreateRecord(string taskName)
		{
			try
			{
				FormattedResult result = new FormattedResult();
				// Three sections are built: instrument identity, service dates, and a components
				// table with one row per module in InstrumentInfo.ModuleInfos.
				result.AppendTitle(new Title {Key = "Balance:InstrumentTitle"});
				result.AppendParameter(new TranslatableParameter {Key = taskName, Value = InstrumentInfo.Name});
				result.AppendParameter(new TranslatableParameter {Key = "Activities:Family", Value = InstrumentInfo.Family});
				result.AppendParameter(new TranslatableParameter {Key = "Activities:Interface", Value = InstrumentInfo.Interface});
				// The status text is appended straight after the type string, with no separator
				// between them.
				result.AppendParameter(new TranslatableParameter {Key = "Activities:Type", Value = InstrumentInfo.Type + StatusFromBool(ModelDesignationIsOk)});

				result.AppendTitle(new Title {Key = "Osmanthus:StatusAndStatistics"});
				result.AppendParameter(new TranslatableParameter {Key = SettingsStatusAndStats.LastServiceDateProperty.PropertyName, Value = SettingsStatusAndStats.LastServiceDateProperty.CurrentValue});
				result.AppendParameter(new TranslatableParameter {Key = SettingsStatusAndStats.NextServiceDateProperty.PropertyName, Value = SettingsStatusAndStats.NextServiceDateProperty.CurrentValue});

				result.AppendTitle(new Title {Key = "Activities:Components"});
				result.AppendTableHeader(new TableHeaderFixedEqualWidth {Keys = new[] {"Activities:Name", "Activities:SerialNumber", "Activities:SwVersion", "Activities:HwVersion", "Cellula:Algorithm"}});
				foreach (var moduleInfo in InstrumentInfo.ModuleInfos)
				{
					result.AppendTableRow(
						new TableRowFixedEqualWidth {Values = new[] {moduleInfo.Name, moduleInfo.SerialNumber, moduleInfo.SoftwareVersion, moduleInfo.HardwareVersion, moduleInfo.HardwareVersion}});
				}

				// The record is opened under this class's full name, given the single part, and
				// finished under the task name; this start, append, finish order is kept for every
				// record.
				_recordService.StartRecord(GetType().FullName);
				_recordService.AppendPart(result);
				_recordService.FinishRecord(taskName);
			}
			catch (Exception eee)
			{
				// Every failure, including a missing InstrumentInfo, is logged here, so neither
				// UpdateContent nor ClosingHandler sees an exception from record creation.
				Logger.Error("Record creation threw an exception", eee);
			}
		}

		/// <summary>
		/// Reconnects the device
		/// </summary>
		public async Task ReconnectAsync(System.Threading.CancellationToken cancellationToken)
		{
			await _deviceCommunication.ReconnectAsync(cancellationToken);
		}

		private string StatusFromBool(bool? status)
		{
			if (status == null)
			{
				// Maps null to NA, true to Pass and false to Fail, each wrapped as the status
				// label followed by the word in parentheses.
				return $"{Text.Status} ({NineFocusText.NA})";
			}
			else if (status == true)
			{
				return $"{Text.Status} ({PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties.CommonBaseClassesText.Pass})";
			}
			else
			{
				return $"{Text.Status} ({NineFocusText.Fail})";
			}
		}

		private void SetAdditionalInfo()
		{
			// Clears every dictionary and adds one with three entries. These hold the objects
			// current at this moment, so a later SystemOverview assignment is not seen until this
			// runs again.
			_core.Context.AdditionalInfoDictionaries.ClearAllDictionaries();

			Dictionary<string, object> statisticsAndSettings = new Dictionary<string, object>();
			statisticsAndSettings.Add("StatusAndStatistics", SettingsStatusAndStats);
			statisticsAndSettings.Add("InstrumentInfo", InstrumentInfo);
			statisticsAndSettings.Add("SystemOverview", SystemOverview);

			_core.Context.AdditionalInfoDictionaries.AddAdditionalInfoDictionary(statisticsAndSettings);
		}
	}
}
