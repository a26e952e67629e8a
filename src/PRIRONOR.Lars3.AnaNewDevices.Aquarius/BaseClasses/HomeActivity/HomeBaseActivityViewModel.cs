/*
 * Exposes a HomeBaseActivity to bindings. Most properties forward to the activity, and every
 * PropertyChanged from the activity is answered by re-raising all properties and re-evaluating the
 * reconnect command. Core state changes become localized ReconnectStatus text. Three commands
 * reconnect the device, reload content (with the command disabled while running) and open a
 * service document through the media manager.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.DSM;
using Prism.Commands;

using ServiceInterface;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity
{
    public abstract class HomeBaseActivityViewModel : ObservableObject, IViewModel
    {
        private readonly HomeBaseActivity _activity;
        private readonly ICore _core;
        private readonly IMediaManager _mediaManager;
        public string Name => _activity.Name;

        public DelegateCommand ReconnectCommand { get; }

        public DelegateCommand RefreshCommand { get; }

        /// <summary>
        /// Empty while connected or ready; otherwise holds a state text or a reconnect error.
        /// </summary>
        private string _reconnectStatus = "";

        public string ReconnectStatus
        {
            get { return _reconnectStatus; }
            private set
            {
                // Notifies only on a real change, so repeated identical states cause no binding
                // updates.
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
        /// True only when the core is connected and the content is fully loaded, because IsUpdated
        /// is set at the end of a successful load.
        /// </summary>
        public bool IsConnectedAndUpdated => _activity.IsConnected && _activity.IsUpdated;

        /// <summary>
        /// Cleared while a refresh runs, so the refresh command stays disabled until it finishes.
        /// </summary>
        private bool _canRefresh = true;
        public IInstrumentInfo InstrumentInfo => _activity.InstrumentInfo;

        public DateTime LastServiceDate => _activity.LastServiceDate;

        public DateTime NextServiceDate => _activity.NextServiceDate;

        /// <summary>
        /// ModelDesignationIsOk mapped to a control status, with null shown as a warning.
        /// </summary>
        public Style.Controls.ItemStatus AquariusModelStatus => StatusFromBool(_activity.ModelDesignationIsOk);

        public DelegateCommand OpenServiceManualCommand { get; }

        public IStatusAndStatisticsBase StatusAndStatistics => _activity.StatusAndStatistics;

        public ISystemBaseOverview SystemOverviewSection => _activity.SystemOverviewSection;

        public ObservableCollection<IDevicePropertiesList> CountersList => StatusAndStatistics.CountersList;

        public HomeBaseActivityViewModel(HomeBaseActivity activity, ICore core, IMediaManager mediaManager)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (mediaManager == null) throw new ArgumentNullException(nameof(mediaManager));

            _mediaManager = mediaManager;
            _activity = activity;
            _core = core;

            ReconnectCommand = new DelegateCommand(Reconnect, CanReconnect);
            RefreshCommand = new DelegateCommand(Refresh, CanRefresh);
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);

            // The core handler detaches itself on Shutdowned; the activity handler is not detached
            // in this class.
            _activity.PropertyChanged += _activity_PropertyChanged;
            _core.CoreStateChanged += _core_CoreStateChanged;
        }

        private void _core_CoreStateChanged(object sender, EventArgs e)
        {
            // Connected and Ready clear the text, each transient state shows its localized text,
            // and states not listed keep the previous text.
            switch (_core.CoreState)
            {
                case CoreState.Connected:
                case CoreState.Ready:
                    ReconnectStatus = "";
                    break;
                case CoreState.Connecting:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateConnecting;
                    break;
                case CoreState.Disconnecting:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateDisconnecting;
                    break;
                case CoreState.LoadingDevice:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateLoadingDevice;
                    break;
                case CoreState.Uninitialized:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateUninitialized;
                    break;
                case CoreState.ScanningForDevice:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateScanningForDevice;
                    break;
                case CoreState.IdentifyingDevice:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateIdentifyingDevice;
                    break;
                case CoreState.UnloadingDevice:
                    ReconnectStatus = PRIRONOR.Lars3.Properties.Text.CoreStateUnloadingDevice;
                    break;
                case CoreState.Shutdowned:
                    // Shutdowned is final, so the handler detaches itself to let this view model be
                    // released.
                    _core.CoreStateChanged -= _core_CoreStateChanged;
                    ReconnectStatus = "";
                    break;
            }
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Instead of mapping each activity property, every change refreshes all bindings; Name
            // and CountersList are also raised explicitly.
            RaiseAllPropertiesChanged();
            RaisePropertyChanged(nameof(Name));

            // CanReconnect reads the core state, and while the activity is active it raises
            // IsConnected after each core state change, so this is where the reconnect command
            // follows the state.
            ReconnectCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(CountersList));

        }

        /// <summary>
        /// As an async void command it catches every exception and shows the formatted error
        /// message in ReconnectStatus instead.
        /// </summary>
        private async void Reconnect()
        {
            try
            {
                await _activity.ReconnectAsync(CancellationToken.None);
                ReconnectStatus = "";
            }
            catch (Exception exception)
            {
                ReconnectStatus = string.Format(PRIRONOR.Lars3.Properties.Text.ConnectionAttemptError, exception.Message);
            }
        }

        private bool CanReconnect()
        {
            // Reconnecting is offered only in the Ready state, the same state in which
            // OnActivatedAsync reconnects.
            return _core.CoreState == CoreState.Ready;
        }

        /// <summary>
        /// UpdateContent reads nothing when the activity is already updated, so a refresh reloads
        /// only after a failed or reset load. Exceptions are swallowed, and the finally block
        /// always re-enables the command.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                _canRefresh = false;
                RefreshCommand.RaiseCanExecuteChanged();
                await _activity.UpdateContent(CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                _canRefresh = true;
                RefreshCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanRefresh()
        {
            return _canRefresh;
        }

        /// <summary>
        /// Checks and opens the same document key, so availability and opening always refer to one
        /// document.
        /// </summary>
        public bool HasServiceManual => _mediaManager.IsDocumentAvailable("OsmanthusServiceManualNumber");

        private Style.Controls.ItemStatus StatusFromBool(bool? status)
        {
            if (status == null)
            {
                return Style.Controls.ItemStatus.Warning;
            }
            return (bool)status ? Style.Controls.ItemStatus.Ok : Style.Controls.ItemStatus.NotOk;
        }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument("OsmanthusServiceManualNumber");
        }
    }
}
