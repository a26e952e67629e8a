/*
 * Presents a connected device's home screen by wrapping a HomeActivity and a core connection
 * service for data binding. Most values are read straight from the activity or its
 * SettingsStatusAndStats on every get, with nothing cached, so a change notification is all a
 * binding needs to show fresh data. Any PropertyChanged from the activity re-raises the view
 * model's own notifications. Core state changes are turned into a status text until the core first
 * reports Ready. Reconnect and refresh are exposed as commands whose failures end up in the status
 * text or are dropped. StatDeviceProperty and StatSingleStringDeviceProperty build the read-only
 * statistic properties used by StatusAndStatistics.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.HomeActivity
{
    public class HomeActivityViewModel : ObservableObject, IViewModel
    {
        /// <summary>
        /// Read through to the activity, so it only updates on screen when
        /// _activity_PropertyChanged raises its notification.
        /// </summary>
        public string Name => _activity.Name;

        public DelegateCommand ReconnectCommand { get; }
        public DelegateCommand RefreshCommand { get; }

        /// <summary>
        /// Starts empty, so no status shows until a core state change or a reconnect attempt sets
        /// it.
        /// </summary>
        private string _reconnectStatus = "";
        public string ReconnectStatus
        {
            get => _reconnectStatus;
            private set
            {
                // Notifies only on a real change, so setting the same text again (for example ""
                // after "") raises nothing.
                if (_reconnectStatus != value)
                {
                    _reconnectStatus = value;
                    RaisePropertyChanged(nameof(ReconnectStatus));
                }
            }
        }

        public bool IsConnected => _activity.IsConnected;
        public bool IsNotConnected => !_activity.IsConnected;
        /// <summary>
        /// True only when the activity reports both a connection and completed update; either being
        /// false hides data bound to it.
        /// </summary>
        public bool IsConnectedAndUpdated => _activity.IsConnected && _activity.IsUpdated;

        public IInstrumentInfo InstrumentInfo => _activity.InstrumentInfo;
        /// <summary>
        /// Mapped by StatusFromBool: null gives Unknown, true gives Ok, false gives Bad.
        /// </summary>
        public ItemStatus CellulaModelStatus => StatusFromBool(_activity.ModelDesignationIsOk);
        /// <summary>
        /// The home activity reads no battery health, battery capacity or fan check result, so
        /// these statuses are not known here.
        /// </summary>
        public ItemStatus ResultBatteryHealthStatus => ItemStatus.Unknown;
        public ItemStatus ResultBatteryCapacityStatus => ItemStatus.Unknown;
        public ItemStatus ResultFanCheckStatus => ItemStatus.Unknown;

        public StatusAndStatistics SettingsStatusAndStats => _activity.SettingsStatusAndStats;

        /// <summary>
        /// Each value is the property's CurrentValue string as last read from the device, fetched
        /// anew on every get.
        /// </summary>
        public string LastServiceDateValue => SettingsStatusAndStats.LastServiceDateProperty.CurrentValue;
        public string NextServiceDateValue => SettingsStatusAndStats.NextServiceDateProperty.CurrentValue;
        public string FreeMemoryAvailableValue => SettingsStatusAndStats.FreeMemoryAvailableProperty.CurrentValue;
        public string TotalMemoryAvailableValue => SettingsStatusAndStats.TotalMemoryAvailableProperty.CurrentValue;
        public string TotalMeasurementsPerformedValue => SettingsStatusAndStats.TotalMeasurementsPerformedProperty.CurrentValue;
        public string TotalWorkingTimeOfBatteryValue => SettingsStatusAndStats.TotalWorkingTimeOfBatteryProperty.CurrentValue;
        public string TotalWorkingTimeOfDeviceValue => SettingsStatusAndStats.TotalWorkingTimeOfDeviceProperty.CurrentValue;
        public string TotalNumberOfFullChargingCyclesValue => SettingsStatusAndStats.TotalNumberOfFullChargingCyclesProperty.CurrentValue;
        public string TotalMeasurementsStoredValue => SettingsStatusAndStats.TotalMeasurementsStoredProperty.CurrentValue;
        /// <summary>
        /// Shows the platform version property, not either application or algorithm version held by
        /// SettingsStatusAndStats.
        /// </summary>
        public string FirmwareVersion => SettingsStatusAndStats.SWPlatformVersionProperty.CurrentValue;

        public ObservableCollection<IPlugin> PluginList => _activity.PluginList;

        private readonly HomeActivity _activity;
        private readonly ICore _core;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Cleared while a refresh runs so RefreshCommand cannot start a second, overlapping
        /// update.
        /// </summary>
        private bool _canRefresh = true;

        /// <summary>
        /// Labels come from each property's PropertyName, so they follow the name key given when
        /// StatusAndStatistics built it.
        /// </summary>
        public string LastServiceDateLabel => SettingsStatusAndStats.LastServiceDateProperty.PropertyName;
        public string NextServiceDateLabel => SettingsStatusAndStats.NextServiceDateProperty.PropertyName;
        public string TotalMemoryAvailableLabel => SettingsStatusAndStats.TotalMemoryAvailableProperty.PropertyName;
        public string FreeMemoryAvailableLabel => SettingsStatusAndStats.FreeMemoryAvailableProperty.PropertyName;
        public string TotalNumberMeasurementLabel => SettingsStatusAndStats.TotalMeasurementsPerformedProperty.PropertyName;
        public string TotalWorkingTimeOfBatteryLabel => SettingsStatusAndStats.TotalWorkingTimeOfBatteryProperty.PropertyName;
        public string TotalWorkingTimeOfDeviceLabel => SettingsStatusAndStats.TotalWorkingTimeOfDeviceProperty.PropertyName;
        public string TotalNumberOfFullChargingCyclesLabel => SettingsStatusAndStats.TotalNumberOfFullChargingCyclesProperty.PropertyName;
        public string TotalMeasurementStoredLabel => SettingsStatusAndStats.TotalMeasurementsStoredProperty.PropertyName;

        public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
        {
            // All three dependencies are used without further null checks, so they are rejected
            // here.
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (mediaManager == null) throw new ArgumentNullException(nameof(mediaManager));

            _mediaManager = mediaManager;
            _activity = activity;
            _core = core;

            // CanReconnect is only re-queried when the activity raises PropertyChanged.
            ReconnectCommand = new DelegateCommand(Reconnect, CanReconnect);
            RefreshCommand = new DelegateCommand(Refresh, CanRefresh);

            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);


            _activity.PropertyChanged += _activity_PropertyChanged;
            // Removed again in _core_CoreStateChanged once the core reaches Ready.
            _core.CoreStateChanged += _core_CoreStateChanged;
        }

        /// <summary>
        /// Turns the core state into localized status text. On Ready the handler unsubscribes
        /// itself, so later core changes no longer reach ReconnectStatus. Connected and
        /// Disconnected clear the text, and any state not listed leaves the previous text in place.
        /// </summary>
        private void _core_CoreStateChanged(object sender, EventArgs e)
        {
            switch (_core.CoreState)
            {
                case CoreState.Ready:
                    _core.CoreStateChanged -= _core_CoreStateChanged;
                    ReconnectStatus = "";
                    break;
                case CoreState.Connected:
                case CoreState.Disconnected:
                    ReconnectStatus = "";
                    break;
                case CoreState.Connecting:
                    ReconnectStatus = Text.CoreStateConnecting;
                    break;
                case CoreState.Disconnecting:
                    ReconnectStatus = Text.CoreStateDisconnecting;
                    break;
                case CoreState.LoadingDevice:
                    ReconnectStatus = Text.CoreStateLoadingDevice;
                    break;
                case CoreState.Uninitialized:
                    ReconnectStatus = Text.CoreStateUninitialized;
                    break;
                case CoreState.ScanningForDevice:
                    ReconnectStatus = Text.CoreStateScanningForDevice;
                    break;
                case CoreState.IdentifyingDevice:
                    ReconnectStatus = Text.CoreStateIdentifyingDevice;
                    break;
                case CoreState.UnloadingDevice:
                    ReconnectStatus = Text.CoreStateUnloadingDevice;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any activity property change refreshes every binding, not only the one that changed. It
        /// also re-queries whether reconnect is allowed.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(PluginList));
            ReconnectCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// async void because DelegateCommand takes a plain action. Exceptions must be caught here,
        /// since nothing awaits this method.
        /// </summary>
        private async void Reconnect()
        {
            try
            {
                await _activity.ReconnectAsync(CancellationToken.None);

                ReconnectStatus = "";
            }
            catch (Exception e)
            {
                // The error text carries the exception message, for example a timeout message, and
                // stays shown until a later state change or reconnect clears it.
                ReconnectStatus = string.Format(Text.ConnectionAttemptError, e.Message);
            }
        }

        private bool CanReconnect()
        {
            // Reconnect is allowed only from Disconnected, not from any transitional state such as
            // Connecting.
            return _core.CoreState == CoreState.Disconnected;
        }

        private async void Refresh()
        {
            try
            {
                // The flag is set before the first await, so the button is disabled before the
                // update starts.
                _canRefresh = false;

                RefreshCommand.RaiseCanExecuteChanged();

                // Failures and cancellation from the update are swallowed. The screen simply keeps
                // its previous values.
                await _activity.UpdateContent(CancellationToken.None);
            }
            catch (Exception)
            {
                //Don't care
            }
            finally
            {
                // The finally block re-enables refresh whether the update succeeded or threw.
                _canRefresh = true;

                RefreshCommand.RaiseCanExecuteChanged();
            }
        }
        private bool CanRefresh()
        {
            return _canRefresh;
        }


        /// <summary>
        /// Three-way mapping used for nullable device checks, where null means the value was not
        /// determined.
        /// </summary>
        private ItemStatus StatusFromBool(bool? status)
        {
            if (status == null)
                return ItemStatus.Unknown;
            return status.Value ? ItemStatus.Ok : ItemStatus.Bad;
        }

        /// <summary>
        /// Key passed to the media manager both to test for the document and to open it.
        /// </summary>
        private static readonly string ServiceManualDocumentNumber = "ServiceManualDocumentNumber";

        /// <summary>
        /// Queried anew on each read and not refreshed by any notification from this class.
        /// </summary>
        public bool HasServiceManual => _mediaManager.IsDocumentAvailable(ServiceManualDocumentNumber);

        public DelegateCommand OpenServiceManualCommand { get; }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument(ServiceManualDocumentNumber);
        }
    }

    /// <summary>
    /// Device property for a read-only statistic. It passes empty strings and false to the base for
    /// every overload and differs only in value type and optional format.
    /// </summary>
    public class StatDeviceProperty : DeviceBaseProperty
    {
        public StatDeviceProperty(string propertyNameKey)
          : base(propertyNameKey, string.Empty, string.Empty, typeof(string), false)
        {
        }
        /// <summary>
        /// Same as the single-argument form, but with a caller-chosen value type instead of string.
        /// </summary>
        public StatDeviceProperty(string propertyNameKey, Type propertyType)
          : base(propertyNameKey, string.Empty, string.Empty, propertyType, false)
        {
        }
        public StatDeviceProperty(string propertyNameKey, Type propertyType, string propertyFormat)
          : base(propertyNameKey, string.Empty, string.Empty, propertyType, false)
        {
            PropertyFormat = propertyFormat;
        }
        /// <summary>
        /// Set only by the three-argument constructor. The other two leave it null.
        /// </summary>
        public string PropertyFormat { get; }
    }

    /// <summary>
    /// Binds a statistic property to its device address for reading. The constructor fixes the
    /// remaining base arguments to null and 1.
    /// </summary>
    public class StatSingleStringDeviceProperty : SingleStringDeviceProperty
    {
        public StatSingleStringDeviceProperty(DeviceBaseProperty property, string propertyAddress)
          : base(property, propertyAddress, null, 1)
        {
        }
    }
}
