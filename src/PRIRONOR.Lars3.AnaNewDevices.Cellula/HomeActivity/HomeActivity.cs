/*
 * Keeps the home view of a connected instrument current. When the core is connected, either on
 * activation or on a core state change, UpdateContent clears pending device commands, reads the
 * instrument info and settings, refreshes the last service date, rebuilds the plugin list and
 * publishes both objects to the core context. The CoreStateChanged subscription is added in
 * OnActivateAsync and removed in OnDeinitialize. The first UpdateContent of an instance writes a
 * connect record, and the closing handler writes a disconnect record if the core is still
 * connected. SecondsToDhmsConverter formats a second count for bindings.
 */
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using ServiceInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;


namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.HomeActivity
{
    public class HomeActivity : Activity.BaseActivity
    {
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;        
        private readonly IRecordService _recordService;

        /// <summary>
        /// Taken from the core context in the constructor and may be null, which the
        /// null-conditional in ModelDesignationIsOk tolerates.
        /// </summary>
        private IDsmDevice _dsmDevice { get; set; }

        public bool IsConnected => _core.CoreState == CoreState.Connected;

        /// <summary>
        /// Compares the device-reported type with the DSM model name after the constructor has
        /// stripped " Base". StatusFromBool turns the result into the Pass, Fail or NA suffix in
        /// records.
        /// </summary>
        public bool? ModelDesignationIsOk => InstrumentInfo?.Type == _dsmDevice?.ModelName;

        /// <summary>
        /// Set after the first UpdateContent, whether that update succeeded or failed, so the
        /// connect record is written once per instance.
        /// </summary>
        private bool _connectRecordCreated;
        private IInstrumentInfo _instrumentInfo;
        private bool _isUpdated;
        /// <summary>
        /// Built once over the same device communication and re-initialized on every UpdateContent.
        /// The plugin list and the records read its property values.
        /// </summary>
        public readonly StatusAndStatistics SettingsStatusAndStats;

        private static readonly ILogger Logger = new Logger();

        public override String Name
        {
            get { return ""; }
        }

        public IInstrumentInfo InstrumentInfo
        {
            get { return _instrumentInfo; }
            set
            {
                _instrumentInfo = value;
                RaisePropertyChanged("InstrumentInfo");
            }
        }

        public bool IsUpdated
        {
            get { return _isUpdated; }
            private set
            {
                _isUpdated = value;
                RaisePropertyChanged("IsUpdated");
            }
        }
          
        private ObservableCollection<IPlugin> pluginList = new ObservableCollection<IPlugin> ();
        public ObservableCollection<IPlugin> PluginList
        {
            get => pluginList;
            set
            {
                pluginList = value;
                RaisePropertyChanged("PluginList");
            }
        }
        
        public HomeActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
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

            this._core = core;
            // core.Context must be non-null here. ClosingHandler registered here is what writes
            // the disconnect record.
            this._core.Context.ClosingHandler = ClosingHandler;
            this._deviceCommunication = deviceCommunication;                        
            this._recordService = recordService;
            this._dsmDevice = core.Context?.DsmDevice;
            
            //Fix wrong inconsequent base name in DSM content
            if (this._dsmDevice != null)
            {
                // For example, a model name "X Base" becomes "X", so that it can equal the
                // instrument Type in ModelDesignationIsOk.
                this._dsmDevice.ModelName = core.Context?.DsmDevice.ModelName.Replace(" Base", "");
            }

            this.SettingsStatusAndStats = new StatusAndStatistics(this._deviceCommunication);
        }

        /// <summary>
        /// Writes the disconnect record only while connected, and completes without awaiting any
        /// device call.
        /// </summary>
        private async Task ClosingHandler(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Connected)
            {
                CreateRecord("Base:Disconnect");
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Event handlers are async void, so nothing awaits this one; exceptions are caught and
        /// logged here so that they cannot escape.
        /// </summary>
        private async void _core_CoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                await CheckCoreState();
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Updates with the activity's own token. It raises IsConnected in every state, so bindings
        /// also refresh on disconnect.
        /// </summary>
        private async Task CheckCoreState()
        {
            if (_core.CoreState == CoreState.Connected)
            {
                try
                {
                    await UpdateContent(this.CancellationTokenSource.Token);
                }
                catch (Exception exception)
                {
                    IsUpdated = false;
                    Logger.Error("Updating content threw an exception", exception);
                }
            }

            RaisePropertyChanged("IsConnected");
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);            
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _core.CoreStateChanged += _core_CoreStateChanged;

            try
            { 
                if (_core.CoreState == CoreState.Connected)
                {
                    // CoreStateChanged fires only on a change, so a core that is already connected
                    // is handled here directly.
                    await UpdateContent(cancellationToken);
                }
            }
            catch (Exception exception)
            {
                IsUpdated = false;
                Logger.Error("Updating content threw an exception", exception);
            }
        }

        protected override void OnDeinitialize()
        {
            _core.CoreStateChanged -= _core_CoreStateChanged;
            base.OnDeinitialize();
        }

        /// <summary>
        /// A CommandFailedException during the update disconnects the device and leaves IsUpdated
        /// false. Any other exception propagates, and the callers log it and set IsUpdated false.
        /// </summary>
        public async Task UpdateContent(CancellationToken cancellationToken)
        {
            Logger.Debug("Starting home activity content update");
            try
            {
                // Workaround to avoid the chance for a EC_COMMAND_IGNORED as some ms after double start of core
                try
                {
                    // The delay honours the caller's token, while the cleanup and the cancel use
                    // the activity's own CancellationTokenSource.
                    await Task.Delay(200, cancellationToken);
                    await _deviceCommunication.CleanUpAsync(this.CancellationTokenSource.Token);
                }
                catch (CommandFailedException exception)
                {
                    Logger.Debug($"Cellula ignors {exception.Message}");
                }

                try
                {
                    // A failed cancel is only logged, so the update still goes on to read
                    // instrument info.
                    await _deviceCommunication.CancelAsync(this.CancellationTokenSource.Token);
                }
                catch (CommandFailedException exception)
                {
                    Logger.Debug($"Cellula ignors {exception.Message}");
                }


                //Instrument infos from device
                InstrumentInfo = await _deviceCommunication.GetInstrumentInfoAsync(cancellationToken);
                // The plugin versions and the record fields read below come from the values that
                // this call loads.
                await SettingsStatusAndStats.InitializeDevice(cancellationToken);
                await UpdateLastServiceDate(cancellationToken);

                // Cleared first so that repeated updates replace the two entries rather than
                // append duplicates.
                PluginList.Clear();
                // fill plugins page with content
                var plugin = new Plugin { PluginName = CellulaText.CellCount,
                                          PluginApplVersion = SettingsStatusAndStats.SWApplicationVersionCellCountProperty.CurrentValue,
                                          PluginAlgoVersion = SettingsStatusAndStats.SWAlgoVersionCellCountProperty.CurrentValue };
                PluginList.Add(plugin);

                plugin = new Plugin { PluginName = CellulaText.CellCountAndViability,
                                      PluginApplVersion = SettingsStatusAndStats.SWApplicationVersionCellCountAndViabilityProperty.CurrentValue,
                                      PluginAlgoVersion = SettingsStatusAndStats.SWAlgoVersionCellCountAndViabilityProperty.CurrentValue };
                PluginList.Add(plugin);

                // Runs only after every device read has succeeded, so the context never receives a
                // partly updated pair.
                SetAdditionalInfo(SettingsStatusAndStats, InstrumentInfo);
                IsUpdated = true;
            }
            catch (CommandFailedException)
            {
                try
                {
                    // Skipped when the core is already disconnected. Any failure of the disconnect
                    // is swallowed so that IsUpdated is still reset.
                    if (_core.CoreState != CoreState.Disconnected)
                    {
                        await _deviceCommunication.DisconnectAsync(cancellationToken);
                    }
                }
                catch (Exception)
                {
                    // ignore
                }

                IsUpdated = false;
            }

            // Reached after a CommandFailedException as well, so a connect record exists even for
            // a failed update.
            if (!_connectRecordCreated)
            {
                CreateRecord("Base:Connect");
                _connectRecordCreated = true;
            }
        }

        private async Task UpdateLastServiceDate(CancellationToken cancellationToken)
        {
            // The cast requires the device property to return a DateTime. An InvalidCastException
            // is not a CommandFailedException, so it propagates out of UpdateContent.
            var lastServiceDate = (DateTime)await _deviceCommunication.GetProperty(cancellationToken, CellulaConstants.LastServiceDatePropertyAddress);
            // Writes at most once per UTC day: a stored value from earlier the same UTC day leaves
            // the device untouched, and a value from any other day is overwritten with the current
            // UTC time.
            if (lastServiceDate.Date != DateTime.UtcNow.Date)
            {            
                await _deviceCommunication.SetProperty(cancellationToken, CellulaConstants.LastServiceDatePropertyAddress, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Builds three sections (instrument header, service dates, and a table of the instrument's
        /// components) and hands them to the record service. Any exception, such as from
        /// InstrumentInfo still being null, is logged and no record is written.
        /// </summary>
        private void CreateRecord(string taskName)
        {
            try
            {
                FormattedResult formattedResult = new FormattedResult();

                //instrument header
                formattedResult.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
                // The task name is also the key of this parameter, so the instrument name appears
                // under "Base:Connect" or "Base:Disconnect".
                formattedResult.AppendParameter(new TranslatableParameter { Key = taskName, Value = InstrumentInfo.Name });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Activities:Family", Value = InstrumentInfo.Family });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Activities:Interface", Value = InstrumentInfo.Interface });
                // The type is followed directly by the status text, which is "Status (Pass)",
                // "Status (Fail)" or "Status (NA)" in the localized wording.
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Activities:Type", Value = $"{InstrumentInfo.Type}{StatusFromBool(ModelDesignationIsOk)}" });

                //Dsm result data header
                formattedResult.AppendTitle(new Title { Key = "Osmanthus:StatusAndStatistics" });
                formattedResult.AppendParameter(new TranslatableParameter { Key = SettingsStatusAndStats.LastServiceDateProperty.PropertyName, Value = SettingsStatusAndStats.LastServiceDateProperty.CurrentValue });
                formattedResult.AppendParameter(new TranslatableParameter { Key = SettingsStatusAndStats.NextServiceDateProperty.PropertyName, Value = SettingsStatusAndStats.NextServiceDateProperty.CurrentValue });

                //component info
                formattedResult.AppendTitle(new Title { Key = "Activities:Components" });
                formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidth { Keys = new[] { "Activities:Name", "Activities:SerialNumber", "Activities:SwVersion", "Activities:HwVersion", "Cellula:Algorithm" } });
                // One table row per module, matching the five header columns.
                foreach (var moduleInfo in InstrumentInfo.ModuleInfos)
                {
                    formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { moduleInfo.Name, moduleInfo.SerialNumber, moduleInfo.SoftwareVersion, moduleInfo.HardwareVersion, moduleInfo.HardwareVersion } });
                }


                // The record is opened under this class's full type name, receives the single
                // formatted part, and is finished under the task name; the calls must come in this
                // order.
                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(formattedResult);
                _recordService.FinishRecord(taskName);
            }
            catch (Exception ex)
            {
                Logger.Error("Record creation threw an exception", ex);
            }
        }

        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            await _deviceCommunication.ReconnectAsync(cancellationToken);
        }

        /// <summary>
        /// null maps to NA, true to Pass and false to Fail, each wrapped as "Status (…)".
        /// </summary>
        private string StatusFromBool(bool? status)
        {
            if (!status.HasValue)
            {
                return $"{Text.Status} ({CellulaText.NA})";
            }

            return status.Value ? $"{Text.Status} ({CommonBaseClassesText.Pass})" : $"{Text.Status} ({CellulaText.Fail})";
        }

        private void SetAdditionalInfo(StatusAndStatistics statusAndStatistics, IInstrumentInfo instrumentInfo)
        {
            // Cleared before adding so that each update leaves the context holding the current
            // objects under the keys "StatusAndStatistics" and "InstrumentInfo".
            _core.Context.AdditionalInfoDictionaries.ClearAllDictionaries();

            var additionalData = new Dictionary<string, object>();
            additionalData.Add("StatusAndStatistics", statusAndStatistics);
            additionalData.Add("InstrumentInfo", instrumentInfo);
            _core.Context.AdditionalInfoDictionaries.AddAdditionalInfoDictionary(additionalData);
        }
    }
    
    /// <summary>
    /// Converts time in seconds to d:hh:mm:ss format
    /// </summary>
    public class SecondsToDhmsConverter : IValueConverter
    {
        /// <summary>
        /// Worked example: 90061 seconds gives 1 day, 1 hour, 1 minute and 1 second, which is
        /// "1:01:01:01". Null, text that is not an integer, or any exception yields "0:00:00:00".
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                int seconds;
                if (value != null && int.TryParse(value.ToString(), out seconds))
                {
                    int days = seconds / (3600 * 24);
                    int hrs = (seconds % (3600 * 24)) / 3600;
                    int mins = (seconds % 3600) / 60;
                    int sec = seconds % 60;

                    return string.Format("{0}:{1:00}:{2:00}:{3:00}", days, hrs, mins, sec);
                }

                return "0:00:00:00";
            }
            catch (Exception)
            {
                return "0:00:00:00";
            }
        }

        /// <summary>
        /// One-way only; binding back throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
