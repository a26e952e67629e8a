namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using Prism.Commands;
	using Property = PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties.NineFocusText;

	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
	using PRIRONOR.Lars3.Properties;
	using PRIRONOR.Lars3.Style.Controls;
	using ArgumentNullException = System.ArgumentNullException;
	using EventArgs = System.EventArgs;
	using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

	/// <summary>
	/// View model for the HomeActivity
	/// </summary>
	public class HomeActivityViewModel : ObservableObject, IViewModel
	{
		private readonly HomeActivity _activity;
		private readonly ICore _core;
		private readonly IMediaManager _mediaManager;
		private static readonly string ServiceManualDocumentNumber = "ServiceManualDocumentNumber";
		private string _reconnectStatus = "";
		private bool _canRefresh = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="HomeActivityViewModel" /> class.
		/// </summary>
		/// <param name="activity">The activity.</param>
		/// <param name="mediaManager">
		/// Object for media related operation,for
		/// example play sounds or show dialog
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if no <paramref name="activity"/> or
		/// <paramref name="mediaManager"/> is supplied
		/// </exception>
		public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
		{
			if (activity == null)
			{
				throw new ArgumentNullException(nameof(activity));
			}

			if (core == null)
			{
				throw new ArgumentNullException(nameof(core));
			}

			if (mediaManager == null)
			{
				throw new ArgumentNullException(nameof(mediaManager));
			}

			this._mediaManager = mediaManager;
			this._activity = activity;
			this._core = core;

			// The command is enabled only while the core reports Disconnected; CanExecute is
			// re-queried when the activity raises PropertyChanged.
			this.ReconnectCommand = new DelegateCommand(this.Reconnect, this.CanReconnect);
			this.RefreshCommand = new DelegateCommand(this.Refresh, this.CanRefresh);
			this.OpenServiceManualCommand = new DelegateCommand(this.OpenServiceManual);
			// The delegate goes straight to the activity, so running it clears IsUpdated on the
			// activity before the core state is refreshed.
			this.UpdateDeviceListCommand = new DelegateCommand(_activity.UpdateDeviceList, this.CanUpdate);

			// Any activity property change re-raises every view-model property, because most
			// properties here are computed from the activity on each read.
			this._activity.PropertyChanged += this._activity_PropertyChanged;
			// This subscription is removed only when the core reaches Stopped; nothing else in
			// this class unsubscribes it.
			this._core.CoreStateChanged += this._core_CoreStateChanged;
		}

		/// <summary>
		/// Gets the command for reconnect.
		/// </summary>
		/// <value>
		/// The command for reconnect.
		/// </value>
		public DelegateCommand ReconnectCommand { get; }
		
		/// <summary>
		/// Gets the command for refresh
		/// </summary>
		/// <value>
		/// The command for refresh
		/// </value>
		public DelegateCommand RefreshCommand { get; }

		/// <summary>
		/// Gets the command to update the device list
		/// </summary>
		/// <value>
		/// The command to update the device list
		/// </value>
		public DelegateCommand UpdateDeviceListCommand { get; }

		/// <summary>
		/// Gets the name of the shown activity
		/// </summary>
		/// <value>
		/// The name of the shown activity
		/// </value>
		/// <seealso cref="PRIRONOR.Lars3.Style.IViewModel.Name" />
		public string Name => _activity.Name;

		/// <summary>
		/// Gets or sets the reconnect status.
		/// </summary>
		/// <value>
		/// The reconnect status.
		/// </value>
		public string ReconnectStatus
		{
			get { return _reconnectStatus; }
			private set
			{
				// Setting the same text again raises no change notification.
				if (_reconnectStatus != value)
				{
					_reconnectStatus = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is connected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
		/// </value>
		public bool IsConnected => _activity.IsConnected;

		/// <summary>
		/// Gets a value indicating whether this instance is not connected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is not connected; otherwise, <c>false</c>.
		/// </value>
		public bool IsNotConnected => !_activity.IsConnected;

		/// <summary>
		/// Gets a value indicating whether we're connected to a device and the content is updated.
		/// </summary>
		/// <value>
		///   <c>true</c> if connected and updated; otherwise, <c>false</c>.
		/// </value>
		public bool IsConnectedAndUpdated => _activity.IsConnected && _activity.IsUpdated;

		/// <summary>
		/// Gets the instrument information.
		/// </summary>
		/// <value>
		/// The instrument information.
		/// </value>
		public ServiceInterface.IInstrumentInfo InstrumentInfo => _activity.InstrumentInfo;

		/// <summary>
		/// Gets the cellula model status.
		/// </summary>
		/// <value>
		/// The cellula model status.
		/// </value>
		public ItemStatus CellulaModelStatus => StatusFromBool(_activity.ModelDesignationIsOk);

		/// <summary>
		/// Gets the result battery health status.
		/// </summary>
		/// <value>
		/// The result battery health status.
		/// </value>
		public ItemStatus ResultBatteryHealthStatus => ItemStatus.Unknown;

		/// <summary>
		/// Gets the result battery capacity status.
		/// </summary>
		/// <value>
		/// The result battery capacity status.
		/// </value>
		public ItemStatus ResultBatteryCapacityStatus => ItemStatus.Unknown;

		/// <summary>
		/// Gets the result fan check status.
		/// </summary>
		/// <value>
		/// The result fan check status.
		/// </value>
		public ItemStatus ResultFanCheckStatus => ItemStatus.Unknown;

		/// <summary>
		/// Gets the settings status and stats.
		/// </summary>
		/// <value>
		/// The settings status and stats.
		/// </value>
		public StatusAndStatistics SettingsStatusAndStats => _activity.SettingsStatusAndStats;

		/// <summary>
		/// Gets the last service date value.
		/// </summary>
		/// <value>
		/// The last service date value.
		/// </value>
		public string LastServiceDateValue => SettingsStatusAndStats.LastServiceDateProperty.CurrentValue;

		/// <summary>
		/// Gets the next service date value.
		/// </summary>
		/// <value>
		/// The next service date value.
		/// </value>
		public string NextServiceDateValue => SettingsStatusAndStats.NextServiceDateProperty.CurrentValue;

		/// <summary>
		/// Gets the store result on off value.
		/// </summary>
		/// <value>
		/// The store result on off value.
		/// </value>
		public string StoreResultOnOffValue => SettingsStatusAndStats.StoreResultsOnOffProperty.CurrentValue;

		/// <summary>
		/// Gets the system overview.
		/// </summary>
		/// <value>
		/// The system overview.
		/// </value>
		public ObservableCollection<INineFocusModuleDefinition> SystemOverview => new ObservableCollection<INineFocusModuleDefinition>(_activity.SystemOverview);

		/// <summary>
		/// Gets the last service date label.
		/// </summary>
		/// <value>
		/// The last service date label.
		/// </value>
		public string LastServiceDateLabel => SettingsStatusAndStats.LastServiceDateProperty.PropertyName;

		/// <summary>
		/// Gets the next service date label.
		/// </summary>
		/// <value>
		/// The next service date label.
		/// </value>
		public string NextServiceDateLabel => SettingsStatusAndStats.NextServiceDateProperty.PropertyName;

		/// <summary>
		/// Handles the CoreStateChanged event of the _core control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void _core_CoreStateChanged(object sender, EventArgs e)
		{
			// Only the status text is set here; command enablement is refreshed through the
			// activity's PropertyChanged handler.
			switch (_core.CoreState)
			{
				case CoreState.Uninitialized:
					ReconnectStatus = Text.CoreStateUninitialized;
					break;

				case CoreState.UnloadingDevice:
					ReconnectStatus = Text.CoreStateUnloadingDevice;
					break;

				case CoreState.Connected:
					// Connected and Disconnected both clear the text, so no status is shown in a
					// settled state.
					ReconnectStatus = "";
					break;

				case CoreState.ScanningForDevice:
					ReconnectStatus = Text.CoreStateScanningForDevice;
					break;

				case CoreState.IdentifyingDevice:
					ReconnectStatus = Text.CoreStateIdentifyingDevice;
					break;

				case CoreState.LoadingDevice:
					ReconnectStatus = Text.CoreStateLoadingDevice;
					break;

				case CoreState.Disconnecting:
					ReconnectStatus = Text.CoreStateDisconnecting;
					break;

				case CoreState.Disconnected:
					ReconnectStatus = "";
					break;

				case CoreState.Connecting:
					ReconnectStatus = Text.CoreStateConnecting;
					break;

				case CoreState.Shutdowned:
					// The handler unsubscribes itself on Stopped, so later state changes no longer
					// update ReconnectStatus.
					_core.CoreStateChanged -= this._core_CoreStateChanged;
					ReconnectStatus = "";
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Raise Notify event of MVVM that property is changed
		/// </summary>
		/// <param name="sender">object</param>
		private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RaisePropertyChanged("Name");
			this.RaisePropertyChanged("SystemOverview");
			this.ReconnectCommand.RaiseCanExecuteChanged();
			this.UpdateDeviceListCommand.RaiseCanExecuteChanged();

			// Name and SystemOverview are raised again here as part of the full refresh.
			this.RaiseAllPropertiesChanged();
		}

		/// <summary>
		/// Reconnects the device
		/// </summary>
		private async void Reconnect()
		{
			try
			{
				await this._activity.ReconnectAsync(System.Threading.CancellationToken.None);
				this.ReconnectStatus = "";
			}
			catch (Exception e)
			{
				// The exception message is inserted into the localized format text, so it is shown
				// to the user in place of the progress text.
				this.ReconnectStatus = string.Format(Text.ConnectionAttemptError, e.Message);
			}
		}

		/// <summary>
		/// Determines whether this instance can reconnect.
		/// </summary>
		/// <returns></returns>
		private bool CanReconnect()
		{
			return this._core.CoreState == CoreState.Disconnected;
		}

		/// <summary>
		/// Determines whether this instance can update.
		/// </summary>
		/// <returns></returns>
		private bool CanUpdate()
		{
			return (this._core.CoreState == CoreState.Connected) && this._activity.IsUpdated;
		}

		/// <summary>
		/// Refreshes the shown information
		/// </summary>
		private async void Refresh()
		{
			try
			{
				// Disabling first stops a second refresh from starting while the first is still
				// awaiting.
				this._canRefresh = false;
				this.RefreshCommand.RaiseCanExecuteChanged();

				await this._activity.UpdateContent(System.Threading.CancellationToken.None);
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs on success, failure or swallowed exception, so the command is always
				// re-enabled.
				this._canRefresh = true;
				this.RefreshCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Determines whether this instance can refresh
		/// </summary>
		/// <returns></returns>
		private bool CanRefresh()
		{
			return _canRefresh;
		}

		/// <summary>
		/// Gets the status and returns it
		/// </summary>
		/// <param name="status">Status of value</param>
		/// <returns>Status in the indicator format</returns>
		private ItemStatus StatusFromBool(bool? status)
		{
			if (status == null)
			{
				return ItemStatus.Neutral;
			}
			else if (status == true)
			{
				return ItemStatus.Pass;
			}
			else
			{
				return ItemStatus.Fail;
			}
		}

		/// <summary>
		/// Gets a value indicating whether device has service manual.
		/// </summary>
		/// <value>
		///   <c>true</c> if device has service manual; otherwise, <c>false</c>.
		/// </value>
		public bool HasServiceManual => this._mediaManager.IsDocumentAvailable(ServiceManualDocumentNumber);

		/// <summary>
		/// Gets the open service manual command.
		/// </summary>
		/// <value>
		/// The open service manual command.
		/// </value>
		public DelegateCommand OpenServiceManualCommand { get; }

		/// <summary>
		/// Opens the service manual.
		/// </summary>
		private void OpenServiceManual()
		{
			// The key is the fixed name in ServiceManualDocumentNumber, the same one
			// HasServiceManual checks.
			this._mediaManager.OpenDocument(ServiceManualDocumentNumber);
		}
	}
}
