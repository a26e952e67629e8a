/*
 * Presents the home screen's connection and device status by combining core state with the home
 * activity's device data. Every activity property change re-raises all bindings and re-queries the
 * reconnect command. Core state changes set the ReconnectStatus text until the core reports
 * Initialized, after which the view model stops listening. Reconnect tries the core first and, on
 * a connector configuration problem, reactivates the connector activity to search for a device.
 * Refresh disables itself while the activity updates its content, and the status properties
 * compare the DSM device's serial number and model with the connected device's data.
 */
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Checkweigher.DeviceData;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Linq;

namespace PRIRONOR.Lars3.Checkweigher.Home
{
    public class HomeActivityViewModel : ObservableObject, IViewModel
    {
        #region Fields

        private readonly HomeActivity _activity;
        private readonly ICore _core;
        /// <summary>
        /// Cleared while a refresh runs, so the command cannot start a second, overlapping update.
        /// </summary>
        private bool _canRefresh = true;
        private string _reconnectStatus = "";

        #endregion


        #region Constructors

        public HomeActivityViewModel(ICore core, HomeActivity activity)
        {
            _core = core;
            // Both subscriptions last for the view model's lifetime; only the core handler ever
            // detaches itself, on Initialized.
            _core.CoreStateChanged += _core_CoreStateChanged;

            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;

            ReconnectCommand = new DelegateCommand(Reconnect, CanReconnect);
            RefreshCommand = new DelegateCommand(Refresh, CanRefresh);
        }

        #endregion

        #region AdditionalViewModelProperties

        public PRIRONOR.Lars3.Checkweigher.DeviceData.DeviceData DeviceData
        {
            get
            {
                return _activity.DeviceData;
            }
        }
        #endregion

        #region ActivityProperties

        public DelegateCommand ReconnectCommand { get; }
        public DelegateCommand RefreshCommand { get; }

        public bool IsNotConnected
        {
            get
            {
                return !_activity.IsConnected;
            }
        }

        /// <summary>
        /// Together with IsNotConnected and IsConnectedAndUpdated, this splits the activity into
        /// three cases, and exactly one of them is true at a time: not connected, connected but not
        /// updated, or connected and updated.
        /// </summary>
        public bool IsNotUpdated
        {
            get
            {
                return _activity.IsConnected && !_activity.IsUpdated;
            }
        }

        public bool IsConnectedAndUpdated
        {
            get
            {
                return _activity.IsConnected && _activity.IsUpdated;
            }
        }

        public string ReconnectStatus
        {
            get
            {
                return _reconnectStatus;
            }
            private set
            {
                // Notifies only on an actual change, so repeatedly clearing the text to an empty
                // string raises nothing.
                if (_reconnectStatus != value)
                {
                    _reconnectStatus = value;
                    RaisePropertyChanged(nameof(ReconnectStatus));
                }
            }
        }

        public string Name
        {
            get
            {
                return _activity.Name;
            }
        }

        #endregion

        #region ActivityEvents

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any activity property change refreshes every binding, because most properties here
            // read through to the activity.
            RaiseAllPropertiesChanged();
            // Only ReconnectCommand is re-queried here; RefreshCommand's availability is driven by
            // _canRefresh inside Refresh.
            ReconnectCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region CommandImplementations

        private bool CanReconnect()
        {
            return _core.CoreState == CoreState.Disconnected;
        }

        /// <summary>
        /// async void, so no caller can await it. All exceptions are caught here and the outcome is
        /// shown only through ReconnectStatus.
        /// </summary>
        private async void Reconnect()
        {
            try
            {
                // Try to reconnect to the device.
                await _core.ReconnectAsync(default);
                // A successful reconnect clears any earlier error text.
                ReconnectStatus = "";
            }

            catch (ConnectorConfigurationException ex)
            {
                // Unable to reconnect because no device is connected.
                // Try to reactivate the connector activity to look for the device again.
                try
                {
                    // The activity name is the first available connector's full type name plus
                    // "Activity"; for example, a connector of type Ns.SerialConnector gives
                    // "Ns.SerialConnectorActivity". An empty connector list makes First throw, and
                    // that exception lands in the catch below.
                    string connectorActivityName = ex.AvailableConnectors.First().GetType().FullName + "Activity";
                    await _core.ActivateActivityAsync(connectorActivityName);
                }

                // Can't connect to the device. Show an error.
                catch (Exception)
                {
                    // Any failure to build the name or to activate the connector activity shows
                    // the generic connection error.
                    ReconnectStatus = string.Format(Text.ConnectionAttemptError);
                }
            }

            catch (ConnectorException ex)
            {
                ReconnectStatus = string.Format(Text.ConnectionAttemptError, ex.Message);
            }

            catch (Exception ex)
            {
                ReconnectStatus = string.Format(Text.ConnectionAttemptError, ex.Message);
            }
        }

        #endregion

        #region CoreEvents

        private void _core_CoreStateChanged(object sender, EventArgs e)
        {
            switch (_core.CoreState)
            {
                case CoreState.Initialized:
                    // Once the core is Initialized the handler detaches itself, so later state
                    // changes no longer update ReconnectStatus.
                    _core.CoreStateChanged -= _core_CoreStateChanged;
                    ReconnectStatus = "";
                    break;
                // Settled connected or disconnected states clear the text, while each transitional
                // state shows its own message.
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
            }
        }

        #endregion

        #region UIEvents

        /// <summary>
        /// async void with every exception swallowed; the finally block always re-enables the
        /// command, even if UpdateContent fails.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                _canRefresh = false;
                RefreshCommand.RaiseCanExecuteChanged();
                await _activity.UpdateContent(default);
            }
            catch (Exception)
            {
                // Silent.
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

        #endregion
      
        /// <summary>
        /// Cannot when the core has no context or there is no device data; otherwise Passed only if
        /// the DSM serial number equals the device's serial number.
        /// </summary>
        public ItemStatus SerialNumberStatus
        {
          get
          {
            // device is connected
            if (_core.Context != null && DeviceData != null)
            {
              if (!_core.Context.DsmDevice.SerialNumber.Equals(DeviceData.SerialNumber))
                return ItemStatus.Failed;
              else
                return ItemStatus.Passed;

            }
            // otherwise: cannot
            else
            {
              return ItemStatus.Cannot;
            }
          }
        }
        /// <summary>
        /// Same rule as SerialNumberStatus, applied to the model name.
        /// </summary>
        public ItemStatus ModelStatus
        {
          get
          {
            // device is connected
            if (_core.Context != null && DeviceData != null)
            {
              if (!_core.Context.DsmDevice.ModelName.Equals(DeviceData.Model))
                return ItemStatus.Failed;
              else
                return ItemStatus.Passed;
            }
            // otherwise: cannot
            else
            {
              return ItemStatus.Cannot;
            }
          }
        }

        /// <summary>
        /// Failed takes priority over everything else. Cannot is returned only when both checks are
        /// Cannot, which always happens together because they share the same null test. For
        /// example, serial Passed with model Failed gives Failed.
        /// </summary>
        public ItemStatus InstrumentStatus
        {
          get
          {
            if (SerialNumberStatus == ItemStatus.Failed || ModelStatus == ItemStatus.Failed)
              return ItemStatus.Failed;
            else if (SerialNumberStatus == ItemStatus.Cannot && ModelStatus == ItemStatus.Cannot)
              return ItemStatus.Cannot;
            else
              return ItemStatus.Passed;

          }
        }
      }

    }
