/*
 * Drives a device's home screen. On activation, and on each core change to Connected, it reads the
 * instrument info, the service dates and the two injected sections from the device, guarded by
 * IsUpdated so the reads happen once, and raises property changes for bound views. The first
 * UpdateContent call that does not throw writes a connect record, and the core's closing handler
 * writes a disconnect record; both records are built by CreateRecord from the loaded data. The
 * CoreStateChanged subscription exists only between OnActivateAsync and OnDeactivate. Device reads
 * and writes go through IDeviceCommunication, while connection state is read from ICore.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity
{
    public abstract class HomeBaseActivity : BaseActivity
    {
        #region Fields

        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Set once the connect record is written, so each instance writes at most one connect
        /// record however often UpdateContent runs.
        /// </summary>
        private bool _connectRecordCreated = false;

        /// <summary>
        /// Taken from the core context in the constructor and may be null; its model name is
        /// trimmed there before any comparison.
        /// </summary>
        private IDsmDevice _dsmDevice { get; set; }

        private IInstrumentInfo _instrumentInfo;

        private bool _isUpdated;

        public readonly IStatusAndStatisticsBase StatusAndStatistics;
        public readonly ISystemBaseOverview SystemOverviewSection;

        public override String Name => "";

        public bool IsConnected => _core.CoreState == CoreState.Connected;

        public bool? ModelDesignationIsOk
        {
            // Both sides are compared as strings, so the result is true when they match or are
            // both null, and false otherwise; for example, Type "X" against model name "X" gives
            // true.
            get { return InstrumentInfo?.Type == _dsmDevice?.ModelName; }
        }

        public IInstrumentInfo InstrumentInfo
        {
            get { return _instrumentInfo; }
            set
            {
                _instrumentInfo = value;
                RaisePropertyChanged(nameof(InstrumentInfo));
            }
        }

        public bool IsUpdated
        {
            get { return _isUpdated; }
            private set
            {
                _isUpdated = value;
                RaisePropertyChanged(nameof(IsUpdated));
            }
        }

        /// <summary>
        /// Both dates hold the construction time until UpdateContent reads them from the device.
        /// </summary>
        public DateTime NextServiceDate { get; private set; } = DateTime.Now;

        public DateTime LastServiceDate { get; private set; } = DateTime.Now;

        #endregion

        #region Constructors

        /// <summary>
        /// All five dependencies are required. The constructor also registers this instance with
        /// the core context and the statistics section, so those objects keep references to it.
        /// </summary>
        public HomeBaseActivity(IStatusAndStatisticsBase statusAndStatistics, ISystemBaseOverview systemOverview, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (deviceCommunication == null) throw new ArgumentNullException(nameof(deviceCommunication));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (statusAndStatistics == null) throw new ArgumentNullException(nameof(statusAndStatistics));
            if (systemOverview == null) throw new ArgumentNullException(nameof(systemOverview));

            _core = core;
            // Lets the core run ClosingHandler on shutdown, so a disconnect record can be written
            // while the device is still connected.
            _core.Context.ClosingHandler = ClosingHandler;
            _deviceCommunication = deviceCommunication;
            _recordService = recordService;
            StatusAndStatistics = statusAndStatistics;
            // Any change in the statistics section is forwarded as a change notification on this
            // activity; the view model answers that by refreshing all its bindings.
            StatusAndStatistics.PropertyChanged += StatusAndStatistics_PropertyChanged;
            SystemOverviewSection = systemOverview;

            _dsmDevice = core.Context?.DsmDevice;
            if (_dsmDevice != null)
            {
                // Strips the " Base" suffix from the DSM model name (for example "X Base" becomes
                // "X") so it can equal the instrument type in ModelDesignationIsOk.
                _dsmDevice.ModelName = core.Context?.DsmDevice.ModelName.Replace(" Base", "");
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The raised name is the handler's own name; listeners that refresh everything on any
        /// change, such as the view model, do not depend on it.
        /// </summary>
        private void StatusAndStatistics_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(StatusAndStatistics_PropertyChanged));
        }

        /// <summary>
        /// Writes the disconnect record only while the core is still Connected; the awaited
        /// completed task only satisfies the async signature.
        /// </summary>
        private async Task ClosingHandler(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Connected)
                CreateRecord("Base:Disconnect");
            await Task.FromResult(0);
        }

        /// <summary>
        /// As an async void event handler it has to catch everything itself, because an exception
        /// here would otherwise be rethrown on the caller's synchronization context.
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
        /// Loads content only when the core is Connected and nothing is loaded yet, then asks the
        /// core to refresh its state; IsConnected is raised in every case so bindings follow the
        /// new state.
        /// </summary>
        private async Task CheckCoreState()
        {
            if (_core.CoreState == CoreState.Connected)
            {
                try
                {
                    if (!IsUpdated)
                    {
                        await UpdateContent(CancellationTokenSource.Token);
                        _core.UpdateCoreState();
                    }
                }
                catch (Exception exception)
                {
                    // Clearing the flag makes the next Connected change or activation try the load
                    // again.
                    IsUpdated = false;
                    Logger.Error("Updating content threw an exception", exception);
                }
            }

            RaisePropertyChanged(nameof(IsConnected));
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Subscribes before loading so that state changes during the load are handled; when the
        /// core is Ready nothing is loaded here, and the load is left to a later Connected change
        /// or to OnActivatedAsync.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _core.CoreStateChanged += _core_CoreStateChanged;

            try
            {
                if (_core.CoreState != CoreState.Ready)
                {
                    // Clearing the flag forces UpdateContent to read everything again, even if
                    // content was loaded before.
                    IsUpdated = false;
                    await UpdateContent(cancellationToken);
                }
            }
            catch (Exception exception)
            {
                IsUpdated = false;
                Logger.Error("Updating content threw an exception", exception);
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Ready together with IsUpdated means content was loaded earlier but the core is now
            // in Ready rather than Connected, so the activity reconnects and forces a fresh load.
            if (_core.CoreState == CoreState.Ready && IsUpdated)
            {
                await _core.ReconnectAsync(cancellationToken);
                IsUpdated = false;
                await UpdateContent(cancellationToken);
            }
        }

        protected override void OnDeactivate()
        {
            // Removes the subscription made in OnActivateAsync, so repeated activations do not
            // stack handlers.
            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        #endregion

        #region Public Virtual Methods

        /// <summary>
        /// Reads are skipped once IsUpdated is true, so callers that want fresh data clear the flag
        /// first. Only CommandFailedException is handled here; any other exception propagates to
        /// the caller before the connect record step.
        /// </summary>
        public virtual async Task UpdateContent(CancellationToken cancellationToken)
        {
            Logger.Debug("Starting home activity content update");
            try
            {
                if (!IsUpdated)
                {
                    // Runs before the reads below, so the LastServiceDate read back at the end
                    // already includes any write made here.
                    await UpdateLastServiceDate(cancellationToken);
                    InstrumentInfo =
                            await _deviceCommunication.GetInstrumentInfoAsync(cancellationToken);
                    await StatusAndStatistics.Initialize(cancellationToken);
                    await SystemOverviewSection.Initialize(cancellationToken);
                    LastServiceDate = (DateTime)await _deviceCommunication.GetProperty(cancellationToken, AquariusConstants.LastServiceDatePropertyAddress); ;
                    NextServiceDate = (DateTime)await _deviceCommunication.GetProperty(cancellationToken, AquariusConstants.NextServiceDatePropertyAddress); ;
                    // Set only after every read has succeeded, so a failure partway through leaves
                    // the flag false.
                    IsUpdated = true;
                }

            }
            catch (CommandFailedException)
            {
                try
                {
                    // A failed device command drops the connection unless the core is already
                    // Ready; errors from the disconnect itself are ignored so that the flag is
                    // still reset.
                    if (_core.CoreState != CoreState.Ready)
                        await _deviceCommunication.DisconnectAsync(cancellationToken);
                }
                catch (Exception)
                {
                }

                IsUpdated = false;

            }

            // Reached after a successful load and after a handled CommandFailedException alike, so
            // the first such call writes the connect record even when the load failed.
            if (!_connectRecordCreated)
            {
                CreateRecord("Base:Connect");
                _connectRecordCreated = true;
            }
        }

        /// <summary>
        /// Compares only the date part of the stored value with today's UTC date and writes the
        /// current UTC time when they differ; for example, a value from earlier today is left alone
        /// and one from yesterday is replaced.
        /// </summary>
        private async Task UpdateLastServiceDate(CancellationToken cancellationToken)
        {
            var currentLastServiceDate = (DateTime)await _deviceCommunication.GetProperty(cancellationToken, AquariusConstants.LastServiceDatePropertyAddress);

            if (currentLastServiceDate.Date != DateTime.UtcNow.Date)
            {
                await _deviceCommunication.SetProperty(cancellationToken, AquariusConstants.LastServiceDatePropertyAddress, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Builds one formatted record in four sections (instrument data, counters, a system
        /// overview table and a components table), then stores it through the start, append and
        /// finish calls. Any exception, including one caused by a null InstrumentInfo, is logged
        /// and swallowed, so closing and content updates carry on.
        /// </summary>
        private void CreateRecord(string taskName)
        {
            try
            {
                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
                formattedResult.AppendParameter(new TranslatableParameter { Key = taskName, Value = InstrumentInfo.Name });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Activities:Family", Value = InstrumentInfo.Family });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Activities:Interface", Value = InstrumentInfo.Interface });
                // The type gets a status suffix; for example, Type "X" with a matching model name
                // becomes "X (Status Pass)".
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Activities:Type", Value = InstrumentInfo.Type + StatusFromBool(ModelDesignationIsOk) });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:LastServiceDate", Value = LastServiceDate.ToShortDateString() });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:NextServiceDate", Value = NextServiceDate.ToShortDateString() });

                formattedResult.AppendTitle(new Title { Key = "Osmanthus:StatusAndStatistics" });

                foreach (IDevicePropertiesList devicePropertiesList in StatusAndStatistics.CountersList)
                {
                    // The serial number is written only when the list name contains it; otherwise
                    // an empty value is written.
                    formattedResult.AppendParameter(new ModuleNameSerialNumberParameter{ Key = devicePropertiesList.NameKey, Value = devicePropertiesList.Name.Contains(devicePropertiesList.ModuleData.SerialNumber)? devicePropertiesList.ModuleData.SerialNumber: ""});
                    foreach (SingleStringBaseDeviceProperty deviceProperty in devicePropertiesList.List)
                    {
                        // Properties without a current value are written with the "not readable"
                        // text instead of null.
                        formattedResult.AppendParameter(new TranslatableParameter { Key = deviceProperty.PropertyNameKey, Value = deviceProperty.CurrentValue ?? CommonBaseClassesText.NotReadable });
                    }
                    // A blank key and value pair follows the properties of each counter list.
                    formattedResult.AppendParameter(new TranslatableParameter { Key = "", Value = "" });
                }


                formattedResult.AppendTitle(new Title { Key = "Aquarius:Systemoverview" });

                // The six header keys, the first of them a blank spacer, match the six values of
                // each row below.
                formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidth
                { Keys = new[] { "   ", "Aquarius:Model", "Aquarius:SerialNumber", "Aquarius:InSystem", "Aquarius:Connected", "Aquarius:InDsmDeviceList" } });
                foreach (IModuleList module in SystemOverviewSection.AquariusDevices.Modules)
                {

                    formattedResult.AppendParameter(new TranslatableParameter { Key = module.Name, Value = "" });

                    foreach (IAquariusModule item in module.Items)
                    {
                        formattedResult.AppendTableRow(new TableRowFixedEqualWidth
                        {
                            Values =
                                new[]
                                {
                                    "   ", item.ModelName, item.SerialNumber,
                                    item.IsInSystem ? "Aquarius:Ok" : "Aquarius:NotOk",
                                    item.IsConnected ? "Aquarius:Yes" : "Aquarius:No",
                                    item.IsInDsm ? "Aquarius:Yes" : "Aquarius:No"
                                }
                        });
                    }
                }

                formattedResult.AppendTitle(new Title { Key = "Activities:Components" });

                formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidth
                { Keys = new[] { "Activities:Name", "Activities:SerialNumber", "Activities:SwVersion", "Activities:HwVersion" } });

                foreach (IModuleInfo modulesInfo in InstrumentInfo.ModuleInfos)
                {
                    formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { modulesInfo.Name, modulesInfo.SerialNumber, modulesInfo.SoftwareVersion, modulesInfo.HardwareVersion } });
                }

                // The record is started under this concrete type's full name and finished under
                // the task name, for example "Base:Connect".
                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(formattedResult);
                _recordService.FinishRecord(taskName);
            }
            catch (Exception exception)
            {
                Logger.Error("Record creation threw an exception", exception);
            }
        }

        #endregion

        /// <summary>
        /// Reconnects through the device communication layer rather than the core; failures
        /// propagate to the caller.
        /// </summary>
        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            await _deviceCommunication.ReconnectAsync(cancellationToken);
        }

        /// <summary>
        /// Maps the model check to the suffix used on the record's type line: null gives N/A, true
        /// gives Pass and false gives Fail.
        /// </summary>
        private static string StatusFromBool(bool? status)
        {
            if (status == null)
            {
                return " (Status N/A)";
            }
            return (bool)status? " (Status Pass)":" (Status Fail)";
        }

        #region Fields

        /// <summary>
        /// Shared by all instances and used for errors that are caught and not rethrown.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        #endregion
    }
}
