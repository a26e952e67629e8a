using System;

using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.DSM;
using Native = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Ana.pHMeter.Home
{
    public class HomeActivity : BaseActivity
    {
        public enum HomeState
        {
            None,
            SwitchingMode,
            AwaitingApprovedModeSwitch
        }

        /// <summary>
        /// Logger using current implementation
        /// </summary>
        private static readonly ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();

        /// <summary>
        /// Service to manage switching the balance mode
        /// </summary>
        private readonly IBalanceModeManager _balanceModeManager;
        
        /// <summary>
        /// Instance of the client object to access other service objects
        /// </summary>
        protected readonly ICore _core;

        /// <summary>
        /// Access to DSM session to get the current user
        /// </summary>
        private readonly IDsmSession _dsmSession;

        /// <summary>
        /// Service provider to access the RDS
        /// </summary>
        protected readonly PRIRONOR.Lars3.Record.IRecordService RecordService;

        /// <summary>
        /// Sics client for the activity to send mode switch commands
        /// </summary>
        protected readonly ISicsClient _sicsClient;

        /// <summary>
        /// Indicator whether opening needs to create a connect record
        /// </summary>
        /// <remarks>Is needed because we'll have a closing when switching
        /// away from this actvitiy</remarks>
        private bool _connectRecordCreated;

        /// <summary>
        /// Indicator whether the content needs to be updated once the connection is established again
        /// </summary>
        protected bool _requiresUpdateWhenReconnected;

        /// <summary>
        /// Indicator whether the data has been updated
        /// This is used to control in/out button state 
        /// </summary>
        private bool _isUpdated = false;

        /// <summary>
        /// Back field for <see cref="ServiceTechnician"/>
        /// </summary>
        private string _serviceTechnician;

        /// <summary>
        /// Activity optionally waiting for the approval of a balance mode switch
        /// </summary>
        private HomeState _state = HomeState.None;

        /// <summary>
        /// Back field for managing the pH meter device
        /// </summary>
        private IpHMeterDevice _device;

        public override string Name
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Service to manage switching the balance mode
        /// </summary>
        protected IBalanceModeManager BalanceModeManager { get { return _balanceModeManager; } }

        /// <summary>
        /// Activity optionally waiting for the approval of a balance mode switch
        /// </summary>
        public HomeState State
        {
            get { return _state; }
            protected set
            {
                // Unlike other properties this raises no change notification.
                _state = value;
            }
        }

        /// <summary>
        /// Indicates whether the core is connected to the instrument app
        /// </summary>
        public bool IsConnected
        {
            get { return _core.CoreState == CoreState.Connected; }
        }

        /// <summary>
        /// Back field for managing the pH meter device
        /// </summary>
        public IpHMeterDevice Device {
            get { return _device; }
            set { _device = value; }
        }
        
        /// <summary>
        /// Indication whether the device has next service date saved
        /// </summary>
        public bool HasNextServiceDate
        {
            get
            {
                var device = Device;
                if (device == null)
                    return false;

                // A device without a stored next service date leaves it out of the record.
                return device.NextServiceDate != null;
            }
        }

        /// <summary>
        /// Indicator whether the data has been updated
        /// </summary>
        /// <remarks>This is used to control in and out button state</remarks>
        public bool IsUpdated
        {
            get { return _isUpdated; }
            protected set
            {
                _isUpdated = value;
                RaisePropertyChanged("IsUpdated");
            }
        }

        /// <summary>
        /// Name of the DSM-Sessions's current user 
        /// </summary>
        public string ServiceTechnician {
            get { return _serviceTechnician; }
            private set
            {
                _serviceTechnician = value;
                RaisePropertyChanged("ServiceTechnician");
            } }

        public HomeActivity(IBalanceModeManager balanceModeManager, ICore core, IpHMeterDevice device,
            IDsmSession dsmSession, PRIRONOR.Lars3.Record.IRecordService recordService, ISicsClient sicsClient)
        {
            if (balanceModeManager == null)
                throw new ArgumentNullException("balanceModeManager");
            if (core == null)
                throw new ArgumentNullException("core");
            if (device == null)
                throw new ArgumentNullException("device");
            if (dsmSession == null)
                throw new ArgumentNullException("dsmSession");
            if (recordService == null)
                throw new ArgumentNullException("recordService");

            _balanceModeManager = balanceModeManager;
            _core = core;
            _dsmSession = dsmSession;
            Device = device;

            // on closing a disconnect record is created and the device content updated
            _core.Context.ClosingHandler = ClosingHandler; 
            RecordService = recordService;
            _sicsClient = sicsClient;
        }

        private async Task ClosingHandler(CancellationToken cancellationToken)
        {
            // Without a connection neither the record nor the device refresh could be written, so
            // closing does nothing then.
            if (_core.CoreState == CoreState.Connected)
            {
                CreateRecord(cancellationToken, "Base:Disconnect");
                // at time point of closing, another activity migth have been displaying/updating the device
                await Device.UpdateContentAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Async void because it is an event handler; exceptions are logged here since nothing else
        /// could observe them.
        /// </summary>
        protected async void _core_CoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                await CheckCoreState();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Checks the state of the core object
        /// </summary>
        /// <returns>void</returns>
        protected virtual async Task CheckCoreState()
        {
            // when the connection was lost the content needs to be updated once reconnected
            if (_core.CoreState == CoreState.Disconnected)
            {
                    // Only flags the update; it runs once the app is connected again.
                    _requiresUpdateWhenReconnected = true;
            }
            else if (_core.CoreState == CoreState.Connected && _requiresUpdateWhenReconnected)
            {
                try
                {
                    await UpdateContent(CancellationTokenSource.Token);
                    // The flag is cleared only after a successful update, so a failed update is
                    // retried on the next connect.
                    _requiresUpdateWhenReconnected = false;
                }
                catch (Exception ex)
                {
                    IsUpdated = false;
                    Logger.Error("Updating content threw an exception", ex);
                }
            }
            // Raised on every state change so bindings on the connection status refresh.
            RaisePropertyChanged("IsConnected");
        }

        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // we need to exactly know when the start button loses connection
            _core.CoreStateChanged += _core_CoreStateChanged;

            try
            {
                // but we also want to have this already handled
                await CheckCoreState();
                // The mode switch and update also run in core states other than Connected (e.g. while
                // connecting); failures then end up in the catch below.
                if (_core.CoreState != CoreState.Disconnected)
                {
                    await SwitchBalanceMode(CancellationTokenSource.Token);
                    await UpdateContent(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                IsUpdated = false;
                Logger.Error("Updating content threw an exception", ex);
            }
        }

        protected override void OnDeactivate()
        {
            // Unsubscribed so a deactivated home activity no longer reacts to connection changes.
            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        /// <summary>
        /// Switch the instrument to the expected user mode
        /// </summary>
        /// <remarks>Sends the status command with an enlarged timeout</remarks>
        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            try
            {
                var command = new StatusCommand(_sicsClient, "XP0600", "I4") as SicsCommand;
                // Five seconds because the mode switch takes longer than an ordinary command.
                command.TimeoutMs = 5000;
                await command.AddArgument(1).ExecuteAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Triggers reloading the device and creating a Connect Record
        /// </summary>
        public async Task UpdateContent(CancellationToken cancellationToken)
        {
            await Device.UpdateContentAsync(cancellationToken);
            ServiceTechnician = _dsmSession.User.DisplayName;
            IsUpdated = true;
            // Refreshes every binding at once since the whole device content may have changed.
            RaiseAllPropertiesChanged();
            
            if (!_connectRecordCreated)
            {
                CreateRecord(cancellationToken, "Base:Connect");
                _connectRecordCreated = true;
            }
        }

        /// <summary>
        /// Creates a record from the DSM session and the pH Meter device
        /// </summary>
        /// <param name="taskName">RDS Connect or Disconnect</param>
        /// <returns>void</returns>
        protected virtual void CreateRecord(CancellationToken cancellationToken, string taskName)
        {
            try
            {
                RecordService.StartRecord(GetType().FullName);
                RecordService.AddConversionDictionary(PRIRONOR.Lars3.Balance.Record.RecordHelper.ConversionDictionary);

                var formattedResult = new Record.FormattedResult();
                
                formattedResult.AppendTitle(new Record.Title { Key = "Balance:GeneralTitle" });
                formattedResult.AppendParameter(new Record.Parameter { Key = "Balance:ServiceTechnicianName", Value = ServiceTechnician });

                formattedResult.AppendTitle(new Record.Title { Key = "Balance:SystemTitle" });
                // Empty key and value pairs act as blank separator lines between the sections of
                // the record.
                formattedResult.AppendParameter(new Record.Parameter { Key = "", Value = "" });

                var instrumentInfo = Device.InstrumentInfo;
                formattedResult.AppendParameter(new Record.Parameter { Key = "Ana:Type",
                    Value = instrumentInfo.DescriptionInstrument });
                var modCount = 0;
                foreach (var mod in instrumentInfo.DescriptionModules)
                {
                    // Only the first module line carries the label; later modules are listed under
                    // it with an empty key.
                    formattedResult.AppendParameter(new Record.Parameter { Key = (modCount == 0 ? "Ana:TypeModules" : ""),
                        Value = mod });
                    modCount++;
                }
                formattedResult.AppendParameter(new Record.Parameter { Key = "", Value = "" });
                
                formattedResult.AppendParameter(new Record.Parameter { Key = "Ana:SNRInstrument",
                    Value = instrumentInfo.SerialNumberInstrument });
                modCount = 0;
                foreach (var mod in instrumentInfo.SerialNumberModules)
                {
                    formattedResult.AppendParameter(new Record.Parameter { Key = (modCount == 0 ? "Ana:SNRModules" : ""),
                        Value = mod });
                    modCount++;
                }
                formattedResult.AppendParameter(new Record.Parameter { Key = "", Value = "" });

                formattedResult.AppendParameter(new Record.Parameter { Key = "Ana:SWVersionInstrument",
                    Value = instrumentInfo.SwVersionInstrument });
                modCount = 0;
                foreach (var mod in instrumentInfo.SwVersionModules)
                {
                    formattedResult.AppendParameter(new Record.Parameter { Key = (modCount == 0 ? "Ana:SWVersionModules" : ""),
                        Value = mod });
                    modCount++;
                }
                
                formattedResult.AppendParameter(new Record.Parameter { Key = "", Value = "" });
                formattedResult.AppendParameter(new Record.Parameter { Key = "Ana:ClusterID", Value = Device.ClusterID });

                formattedResult.AppendParameter(new Record.Parameter { Key = "", Value = "" });

                formattedResult.AppendParameter(new Record.Parameter
                {
                    Key = "Ana:LastService", Value = (Device.LastServiceDate)?.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)
                });
                if (HasNextServiceDate)
                {
                    formattedResult.AppendParameter(new Record.Parameter { Key = "Ana:NextService",
                        Value = (Device.NextServiceDate)?.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) });
                }

                RecordService.AppendPart(formattedResult);
            }
            catch (System.Exception ex)
            {
                // A failure while collecting data is only logged; the record is still finished
                // below with whatever parts were added.
                Logger.Debug(ex);
            }
            // Finished outside the try so a started record is always closed, even when building it
            // failed.
            RecordService.FinishRecord(taskName);
        }
    }
}
