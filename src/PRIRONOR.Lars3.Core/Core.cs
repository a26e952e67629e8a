/*
 * Runs one instrument session through CoreState. Initialize reads device infos and an ordered
 * connector list. BindToDsm gets a DSM session, then reorders and prunes the connectors by the
 * user's skills. Connecting, identifying, loading, disconnecting and unloading then move the core
 * between states, and each assignment raises CoreStateChanged. A Context, created on connect or by
 * LoadDeviceOffline, holds the chosen connector, the DSM device, the device info and a per-device
 * child container, and RetrieveInstance resolves from that container when it exists. The live
 * IConnection is watched through ConnectionFailed, and activity requests are forwarded to the
 * injected executor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using StructureMap;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Core.DependencyInjection;
using PRIRONOR.Lars3.Core.DeviceInfo;
using PRIRONOR.Lars3.Core.Properties;
using PRIRONOR.Lars3.Core.Record;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Core
{
    public class Core : ICoreManager, ICore, IActivityFactory
    {
        /// <summary>
        /// Static, so every Core instance logs through the same logger.
        /// </summary>
        private static readonly ILogger Logger = new Logging.Logger();

        /// <summary>
        /// Backing field read directly by UpdateCoreState and RefreshCoreState, which assign it
        /// back through the property only to raise CoreStateChanged again.
        /// </summary>
        private CoreState _coreState;
        /// <summary>
        /// Null until a connect finds a device or LoadDeviceOffline runs; UnloadDeviceAsync and a
        /// failed first connect set it back to null.
        /// </summary>
        private Context _context;

        private IDsmSession _dsmSession;
        private IDsmService _dsmService;

        /// <summary>
        /// Root container from Initialize; each device container is created as its child, and
        /// Shutdown disposes it.
        /// </summary>
        private IContainer _coreContainer;


        /// <summary>
        /// Its order is the scan order used when no device is loaded yet; ApplyUserSkills reorders
        /// it in place and removes entries.
        /// </summary>
        private IList<IConnector> _connectors;
        private IDeviceInfo[] _deviceInfos;
        private DeploymentInfo _deploymentInfo;
        private IList<Type> _auxiliaryTypes;
        private IExecutor _executor;


        public event EventHandler CoreStateChanged;


        /// <summary>
        /// The setter logs and raises CoreStateChanged on every assignment, even when the value is
        /// unchanged, and a throwing handler is only logged so the state change still stands.
        /// </summary>
        public CoreState CoreState
        {
            get { return _coreState; }
            private set
            {
                Logger.Debug($"Core changes state from {_coreState} to {value}");
                _coreState = value;
                try
                {
                    CoreStateChanged?.Invoke(this, null);
                }
                catch (Exception exc)
                {
                    Logger.Error("A CoreStateChanged handler threw an exception.", exc);
                }
            }
        }

        public IConnection Connection { get; private set; }

        public IEnumerable<IConnector> Connectors => _connectors;

        public IDeviceInfo DefaultDeviceInfo { get; private set; }
        public bool IsDeviceRequiresActivateServiceModeForReconnect { get; private set; }
        public IContext Context => _context;
        public IDsmSession Session => _dsmSession;

        /// <summary>
        /// Plain public field with no change event; listeners can only learn of a change through a
        /// later CoreStateChanged.
        /// </summary>
        public bool IsMenuVisible = true;

        /// <summary>
        /// Only valid once, from Uninitialized. It needs at least one connector and exactly one
        /// device info named "Default", and ends in Initialized.
        /// </summary>
        public void Initialize(Container container, IDsmService dsmService, DeploymentInfo deploymentInfo, IEnumerable<Type> auxiliaryTypes, IExecutor executor)
        {
            if (CoreState != CoreState.Uninitialized)
                throw new InvalidOperationException("The core was already initialized.");
            if (container == null)
                throw new ArgumentNullException(nameof(container));
            if (dsmService == null)
                throw new ArgumentNullException(nameof(dsmService));
            if (deploymentInfo == null)
                throw new ArgumentNullException(nameof(deploymentInfo));
            if (executor == null)
                throw new ArgumentNullException(nameof(executor));

            // Device infos and connectors are built before any field is set, so a failure here
            // leaves the core Uninitialized and Initialize can be called again.
            var deviceInfos = new DeviceInfoReader().Read(deploymentInfo.DeviceClassPath).DeviceInfos.ToArray();

            IConnector[] connectors;
            // The connector registry is added to a disposable child container, so the root
            // container gets no connector registrations. The resolved connector instances are kept
            // after the child is disposed.
            using (var tmpContainer = container.CreateChildContainer())
            {
                tmpContainer.Configure(
                    x => x.AddRegistry(new ConnectorTypeRegistry(deploymentInfo))
                );
                connectors = ConnectorSorter.Sort(tmpContainer.GetAllInstances<IConnector>()).ToArray();
            }
            
            if (!connectors.Any())
                throw new InvalidOperationException("No IConnector implementation found.");

            _coreContainer = container;
            _dsmService = dsmService;
            _deploymentInfo = deploymentInfo;
            _auxiliaryTypes = auxiliaryTypes.ToList();
            _executor = executor;

            _connectors = new List<IConnector>(connectors);

            _deviceInfos = deviceInfos;

            // Single throws when there is no "Default" entry or more than one, and both cases
            // become the same InvalidOperationException. The state is still Uninitialized at that
            // point.
            try
            {
                DefaultDeviceInfo = _deviceInfos.Single(di => di.Name == "Default");
            }
            catch (Exception)
            {
                throw new InvalidOperationException("No default device info found.");
            }
            CoreState = CoreState.Initialized;
        }

        public Task ActivateActivityAsync(string activityType)
        {
            return _executor.ActivateActivityAsync(activityType, ActivationFlags.None);
        }

        public Task ActivateExecutableAsync(string executableType)
        {
            return _executor.ActivateExecutableAsync(executableType, ActivationFlags.None);
        }

        public IActivity GetActActivity()
        {
            return _executor.CurrentActivity;
        }

        /// <summary>
        /// Allowed only in Initialized. The session must be fetched before ApplyUserSkills, which
        /// reads the user's skills from it. The session is then injected into the core container
        /// for later resolutions, and the core becomes Ready.
        /// </summary>
        public async Task BindToDsm()
        {
            if (CoreState != CoreState.Initialized)
                throw new InvalidOperationException();

            _dsmSession = await _dsmService.GetDsmSessionAsync();

            ApplyUserSkills();

            _coreContainer.Inject(_dsmSession);

            CoreState = CoreState.Ready;
        }

        /// <summary>
        /// Re-assigns the current state so CoreStateChanged fires again without a transition.
        /// </summary>
        public void UpdateCoreState()
        {
            CoreState = _coreState;
        }

        /// <summary>
        /// Pushes the user's skills into each concrete DeviceInfo, then sets the connector order
        /// from one of three fixed priority lists and removes connectors that the device groups do
        /// not allow.
        /// </summary>
        private void ApplyUserSkills()
        {
            var hasProtoBufSimulator  = false;
            var hasInMotionSimulator = false;
            // Only instances of the concrete DeviceInfo.DeviceInfo class receive skills; other
            // IDeviceInfo implementations are left as they are.
            for (var i = _deviceInfos.Length - 1; i >= 0; i--)
            {
                if (_deviceInfos[i] is DeviceInfo.DeviceInfo device)
                    device.ApplySkills(_dsmSession.User.Skills.ToArray());
            }
            // The Plug and Play scan runs before the priority list is chosen, and any exception from
            // it is dropped so a management query failure never reaches the caller.
            new WaitCallback(delegate(object state)
            {                               
                // The delegate is called with Invoke, so it runs on the calling thread and both
                // flags are set before the priority list is chosen below.
                try
                {                  
                    using (ManagementClass i = new ManagementClass("Win32_PnPEntity"))
                    {
                        foreach (ManagementObject obj in i.GetInstances())
                        {
                            var propertyValue = obj.GetPropertyValue("ClassGuid");
                            if (propertyValue != null)
                            {
                                // Only entries whose class GUID, upper-cased, equals one of these
                                // two values are looked at further.
                                if (propertyValue.ToString().ToUpper() == "{4D36E978-E325-11CE-BFC1-08002BE10318}" ||
                                    propertyValue.ToString().ToUpper() == "{28A57F37-88BD-4753-BAA0-B013AA31C51B}")
                                {
                                    var devicename = obj.GetPropertyValue("Caption").ToString();
                                    // One caption marker sets hasProtoBufSimulator, the other sets
                                    // hasInMotionSimulator. A single scan can set both.
                                    if (devicename.Contains("com0com"))
                                    {                                       
                                       hasProtoBufSimulator  = true;
                                    }

                                    if (devicename.Contains("ELTIMA Virtual Serial Port"))
                                    {                                   
                                        hasInMotionSimulator = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }).Invoke(null);

          

            var groupFound = false;

            List<string> priority;
            // For example, when only the first flag is set, SevenServiceRs232Connector is placed
            // before the other RS-232 connectors. Whenever the second flag is set,
            // InMotionServiceRs232Connector moves up instead. With neither flag set,
            // LanSicsConnector comes ahead of G5EthernetConnector.
            if (hasProtoBufSimulator && !hasInMotionSimulator)
            {
                priority = new List<string>
                {
                   
                    "UsbSicsConnector",
                    "SevenServiceUsbConnector",
                    "G5EthernetConnector",
                    "LanSicsConnector",
                    "CheckweigherConnector",
                    "AnaUsbConnector",
                    "InMotionServiceUsbConnector",
                    "SevenServiceRs232Connector",
                    "ServiceModeRs232SicsConnector",
                    "Rs2321200SicsConnector",
                    "InMotionServiceRs232Connector"
                };                
            }
            else if (hasInMotionSimulator)
            {
                priority = new List<string>
                {
              
                    "UsbSicsConnector",
                    "SevenServiceUsbConnector",
                    "G5EthernetConnector",
                    "LanSicsConnector",
                    "CheckweigherConnector",
                    "AnaUsbConnector",
                    "InMotionServiceUsbConnector",
                    "InMotionServiceRs232Connector",
                    "ServiceModeRs232SicsConnector",
                    "SevenServiceRs232Connector",
                    "Rs2321200SicsConnector"
                   
                };
            }
            else
            {      
                priority = new List<string>
                {
                    
                    "UsbSicsConnector",
                    "SevenServiceUsbConnector",
                    "LanSicsConnector",
                    "G5EthernetConnector",
                    "CheckweigherConnector",
                    "AnaUsbConnector",
                    "InMotionServiceUsbConnector",
                    "ServiceModeRs232SicsConnector",
                    "Rs2321200SicsConnector",
                    "SevenServiceRs232Connector",
                    "InMotionServiceRs232Connector"
                };
            }
            // Each name is moved to the front in turn, so the list is walked backwards first. For
            // example, priority [X, Y] is reversed to [Y, X]; Y moves to the front and then X
            // does, which gives [X, Y, ...]. Connectors not named in the list keep their relative
            // order behind these.
            priority.Reverse();
            foreach (var prioConnectorName in priority)
            {
                MoveConnectorToFront(prioConnectorName);
            }
            // Walks backwards so RemoveAt does not shift entries that are still to be visited. A
            // connector is matched to device infos by its full type name. Where some matching
            // device has groups, an unconfigured connector sets groupFound. Otherwise the
            // connector is removed when it needs configuration or its Name is
            // "Rs232SicsConnector".
            for (var i = _connectors.Count - 1; i >= 0; i--)
            {
                var connectorName = _connectors[i].GetType().FullName;
                if (_deviceInfos
                    .Where(o => o.ConnectorInfos.Any(u => u.Type.Equals(connectorName)))
                    .ToList().Any(d => d.Groups.Any()))
                {
                    if (!_connectors[i].RequiresConfiguration)
                    {
                        groupFound = true;
                    }
                }
                else if (_connectors[i].RequiresConfiguration || _connectors[i].Name == "Rs232SicsConnector")
                {
                    _connectors.RemoveAt(i);
                }
            }
            // When no connector that works without configuration serves a device with groups, all
            // such connectors are dropped, and only connectors that need configuration remain.
            if (groupFound == false)
            {
                for (var i = _connectors.Count - 1; i >= 0; i--)
                {
                    if (!_connectors[i].RequiresConfiguration)
                    {
                        _connectors.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the first connector whose short type name matches to index 0 and shifts the ones
        /// before it back by one. For example, moving C in [A, B, C] gives [C, A, B].
        /// </summary>
        private void MoveConnectorToFront(string connectorName)
        {
            int idx;
            try
            {
                // First throws when nothing matches, and that case becomes -1, so an unknown name
                // leaves the list unchanged.
                idx = _connectors.IndexOf(_connectors.First(connector => connector.GetType().Name == connectorName));
            }
            catch (Exception)
            {
                idx = -1;
            }
            // Index 0 is already at the front, and -1 means no match, so only positive indexes
            // move.
            if (idx > 0)
            {
                var connector = _connectors[idx];
                for (var i = idx; i > 0; i--)
                    _connectors[i] = _connectors[i-1];
                _connectors[0] = connector;
            }
        }

        /// <summary>
        /// True when any device info lists the device's model name; device infos with null
        /// SupportedModels are skipped.
        /// </summary>
        public bool IsSupportedDevice(IDsmDevice device)
        {
            return _deviceInfos.Any(
                deviceInfo => deviceInfo.SupportedModels != null
                              && deviceInfo.SupportedModels.Any(model => model.Name == device.ModelName)
                );
        }

        /// <summary>
        /// Accepted only in IdentifyingDevice, after the user confirms which service record
        /// matches the instrument. A load failure unloads everything and rethrows.
        /// </summary>
        public async Task ConfirmDeviceIdentification(IDsmDevice device)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));
            if (CoreState != CoreState.IdentifyingDevice)
                throw new InvalidOperationException();
            
            // LoadDeviceInternal needs _context to exist already. It was created either by
            // ConnectInternal or by LoadDeviceOffline.
            try
            {
                await LoadDeviceInternal(device);
            }
            catch(Exception )
            {
                await UnloadDeviceAsync(CancellationToken.None);
                throw;
            }
                        
            _context.DsmDevice = device;

            // A context from LoadDeviceOffline has no connector, so the core ends Disconnected
            // rather than Connected.
            if (_context.Connector == null)
            {
                CoreState = CoreState.Disconnected;
            }
            else
            {
                // The menu flag is cleared while the default activity starts and is set again
                // afterwards.
                SetMenuVisibility(false);
                CoreState = CoreState.Connected;
            }
            
            if (_context.DefaultActivityInfo != null)
            {
                await _executor.ActivateActivityAsync(_context.DefaultActivityInfo, ActivationFlags.StartSticky);
            }
            SetMenuVisibility(true);
            // Re-raises CoreStateChanged with the same state after the menu flag is restored,
            // since the flag has no event of its own.
            RefreshCoreState();
        }

        /// <summary>
        /// Allowed only in Disconnected, and passes the connector remembered in the context so the
        /// same connector is tried again.
        /// </summary>
        public Task ReconnectAsync(CancellationToken cancellationToken)
        {
            if (CoreState != CoreState.Disconnected)
                throw new InvalidOperationException();

            return ConnectInternal(cancellationToken, _context.Connector);
        }

        /// <summary>
        /// Passes no connector. With no context this scans every connector that needs no
        /// configuration; with a context it tries the loaded device's connectors.
        /// </summary>
        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            if (CoreState != CoreState.Ready && CoreState != CoreState.Disconnected)
                throw new InvalidOperationException();

            return ConnectInternal(cancellationToken, null);
        }

        /// <summary>
        /// In Disconnected with a known connector, only ReconnectAsync may be used; this
        /// overload then throws.
        /// </summary>
        public Task ConnectAsync(CancellationToken cancellationToken, IConnector connector)
        {
            if (CoreState != CoreState.Ready && CoreState != CoreState.Disconnected)
                throw new InvalidOperationException();

            if (CoreState == CoreState.Disconnected && _context.Connector != null)
                throw new InvalidOperationException();

            return ConnectInternal(cancellationToken, connector);
        }

        /// <summary>
        /// Maps each connector info of the loaded device to the single connector with that full
        /// type name, in the device info's order. Single throws when a declared type has no
        /// connector or more than one.
        /// </summary>
        private IList<IConnector> ConnectorsForDevice()
        {
            if (Context == null)
            {
                throw new InvalidOperationException();
            }

            var connectorList = new List<IConnector>();
            foreach (var info in Context.DeviceInfo.ConnectorInfos)
            {
                var con = Connectors.Single(c => c.GetType().FullName?.Equals(info.Type) == true);
                connectorList.Add(con);
            }
            return connectorList;
        }
        
        /// <summary>
        /// Finds a connection and then either identifies the device or resumes with the loaded one.
        /// On any failure the connection is closed, a context created here is dropped, and the
        /// state returns to its value on entry.
        /// </summary>
        private async Task ConnectInternal(CancellationToken cancellationToken, IConnector connector)
        {
            // Saved so the catch block can restore it and so the default activity starts only when
            // the connect began in Ready.
            var entryState = CoreState;
            var isNewContext = _context == null;
            IList<IConnector> connectors;

            // Without a context the core scans for a device; with one it reconnects to the device
            // that is already loaded.
            if (_context == null)
            {
                CoreState = CoreState.ScanningForDevice;
                connectors = connector != null
                    ? new[] { connector }
                    : _connectors.Where(c => !c.RequiresConfiguration).ToArray();
            }
            else
            {
                if (connector != null)
                {
                    connectors = new List<IConnector>(new[] {connector});
                }
                else
                {
                    connectors = ConnectorsForDevice();
                    // This throws before the state changes and outside the try, so nothing is
                    // rolled back and the state stays as it was.
                    if (connectors.All(c => c.RequiresConfiguration))
                    {
                        throw new ConnectorConfigurationException(CoreText.ConnectionRequiresConfiguration, connectors);
                    }
                }
                CoreState = CoreState.Connecting;
            }

            try
            {
                // Tries the connectors in order, and the first connection found wins; null means
                // no connector found a device.
                var found = await GetConnectionAsync(connectors, cancellationToken);
                if (found == null)
                    throw new ConnectorNoDeviceFoundException(CoreText.CheckInstrumentIfConnectedLong);

                Connection = found.Item2;
                // The flag is taken from each new connection and stays set after the connection
                // closes.
                IsDeviceRequiresActivateServiceModeForReconnect = Connection.DeviceIdentification.RequiresActivateServiceModeForReconnect;

                // Subscribed here and removed in DisconnectInternal or in the catch block below,
                // so each connection has at most one subscription from this path.
                Connection.ConnectionFailed += ConnectorConnectionFailed;
                if (_context == null)
                {
                    _context = new Context();
                    _context.Connector = found.Item1;

                    // An empty serial number cannot be looked up, so the user must confirm the
                    // device, and the connection stays open while they do.
                    if (string.IsNullOrEmpty(Connection.DeviceIdentification.SerialNumber))
                    {
                        CoreState = CoreState.IdentifyingDevice;
                    }
                    else
                    {
                        var foundDevice = await _dsmService.GetDsmDevices(Connection.DeviceIdentification.SerialNumber);
                        if (foundDevice.Length < 1)
                        {
                            //Loading of a new device is confirmed by the user later.
                            CoreState = CoreState.IdentifyingDevice;
                            // Returning inside the try skips the catch, so the connection and the
                            // new context stay in place for ConfirmDeviceIdentification.
                            return;
                        }
                        // For example, two records with exactly one matching the connected model
                        // fall through to the final branch. Two records with no match, or with two
                        // matches, go to IdentifyingDevice. A single record with another model
                        // name goes to IdentifyingDevice through the next branch.
                        if (foundDevice.Length != 1 && foundDevice.Count(d => d.ModelName == Connection.DeviceIdentification.ModelName) != 1)
                        {
                            //Loading of a new device is confirmed by the user later.
                            CoreState = CoreState.IdentifyingDevice;
                        }
                        else if (foundDevice.Length == 1 && foundDevice.First().ModelName != Connection.DeviceIdentification.ModelName)
                        {
                            //Loading of a new device is confirmed by the user later.
                            CoreState = CoreState.IdentifyingDevice;
                        }
                        else
                        {
                            // By this point exactly one record carries the connected model name,
                            // so Single cannot throw.
                            _context.DsmDevice = foundDevice.Single(d => d.ModelName == Connection.DeviceIdentification.ModelName);

                            try
                            {
                                await LoadDeviceInternal(_context.DsmDevice);
                            }
                            catch (Exception)
                            {
                                // Clears the context before rethrowing; the outer catch then
                                // closes the connection and restores the entry state.
                                _context = null;
                                throw;
                            }

                            CoreState = CoreState.Connected;

                            // The default activity starts only on a first connect from
                            // Ready, not on a connect from Disconnected.
                            if (entryState == CoreState.Ready && _context.DefaultActivityInfo != null)
                            {
                                await _executor.ActivateActivityAsync(_context.DefaultActivityInfo, ActivationFlags.StartSticky);
                            }
                        }
                    }
                }
                else
                {
                    // With a context already loaded, only the connector is replaced and no device
                    // lookup happens.
                    _context.Connector = found.Item1;
                    CoreState = CoreState.Connected;
                }
              
            }
            catch (Exception exf)
            {
                // Unsubscribes before closing, so closing this connection cannot call
                // ConnectorConnectionFailed.
                if (Connection != null)
                {
                    Connection.ConnectionFailed -= ConnectorConnectionFailed;
                    await Connection.CloseAsync(cancellationToken);
                    Connection.Dispose();
                    Connection = null;
                }
                if (isNewContext)
                    _context = null;
                CoreState = entryState;
                Logger.Error(exf);
                throw;
            }
        }


        /// <summary>
        /// Skips connectors that no device info declares by full type name. Each remaining
        /// connector is asked to find one of the device infos that declare it.
        /// </summary>
        private async Task<Tuple<IConnector, IConnection>> GetConnectionAsync(IEnumerable<IConnector> connectors, CancellationToken cancellationToken)
        {
            foreach (var connector in connectors)
            {
                var deviceInfos = _deviceInfos.Where(i => i.ConnectorInfos.Any(j => j.Type.Equals(connector.GetType().FullName))).ToList();
                if (!deviceInfos.Any())
                {
                    Logger.Warn("No devices declared for connector " + connector.GetType().Name + ", skipping detection.");
                    continue;
                }
                Logger.Info("Start finding device from connector " + connector.GetType().Name);
                var connection = await connector.FindDeviceAsync(cancellationToken, deviceInfos);
                if (connection != null)
                {
                    Logger.Info("Connector " + connector.GetType().Name + " found device '" + connection.DeviceIdentification.ModelName + "'.");
                    return new Tuple<IConnector, IConnection>(connector, connection);
                }
                Logger.Info("Connector " + connector.GetType().Name + " did not find a device.");
            }
            return null;
        }

        /// <summary>
        /// An async void handler, so the outer catch keeps any exception from escaping to the
        /// caller's synchronization context. A failure while Connected or Connecting ends in
        /// Disconnected, and the device stays loaded. In any other state the device is unloaded.
        /// </summary>
        private async void ConnectorConnectionFailed(object sender, EventArgs e)
        {
            try
            {
                if (CoreState == CoreState.Connected ||
                   CoreState == CoreState.Connecting)
                {
                    try
                    {
                        await DisconnectInternal(CancellationToken.None);
                    }
                    catch (Exception exd)
                    {
                        Logger.Error(exd);
                    }
                    finally
                    {
                        // Runs even when disconnecting throws, so the core never stays in
                        // Connected or Connecting after a failure.
                        CoreState = CoreState.Disconnected;
                    }
                }
                else
                {                  
                    await UnloadDeviceAsync(CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// Allowed only in Connected. The state ends as Disconnected even when closing
        /// throws.
        /// </summary>
        public async Task DisconnectAsync(CancellationToken cancellationToken)
        {
            if (CoreState != CoreState.Connected)
                throw new InvalidOperationException();
            CoreState = CoreState.Disconnecting;
            try
            {
                await DisconnectInternal(cancellationToken);
            }
            finally
            {
                CoreState = CoreState.Disconnected;
            }
        }

        /// <summary>
        /// Needs a non-null Connection. It closes the connection, then always disposes it and
        /// clears it, and a failure to dispose is only logged.
        /// </summary>
        private async Task DisconnectInternal(CancellationToken cancellationToken)
        {
            // Removed before closing, so a failure raised while closing does not run the failure
            // handler.
            Connection.ConnectionFailed -= ConnectorConnectionFailed;
            try
            {
                await Connection.CloseAsync(cancellationToken);
            }
            finally
            {
                try
                {
                    Connection?.Dispose();
                }
                catch (Exception exe)
                {
                    Logger.Error(exe);
                }
                Connection = null;
            }
        }

        /// <summary>
        /// Allowed only in Ready. It creates a context without a connector, so the device is loaded
        /// after confirmation without any connection.
        /// </summary>
        public void LoadDeviceOffline()
        {
            if (CoreState != CoreState.Ready)
                throw new InvalidOperationException();
            
            _context = new Context();
            CoreState = CoreState.IdentifyingDevice;
        }

        /// <summary>
        /// Chooses the device info by model name. With several matches it logs a warning and takes
        /// the first; with none it throws.
        /// </summary>
        private async Task LoadDeviceInternal(IDsmDevice dsmDevice)
        {
            List<IDeviceInfo> deviceInfos = new List<IDeviceInfo>();
            foreach (var deviceInfo in _deviceInfos)
            {
                if (deviceInfo.SupportedModels != null)
                {
                    if (deviceInfo.SupportedModels.Any(model => model.Name == dsmDevice.ModelName))
                        deviceInfos.Add(deviceInfo);
                }
            }
            if(deviceInfos.Count > 1)
                Logger.Warn("More than one device defined for model name " + dsmDevice.ModelName);
            if(deviceInfos.Count < 1)
                throw new Exception(CoreText.DeviceNotSupported);

            await LoadDeviceInternal(deviceInfos.First());
        }

        /// <summary>
        /// A device info with no groups is rejected before the state changes.
        /// </summary>
        private async Task LoadDeviceInternal(IDeviceInfo deviceInfo)
        {
            if(!deviceInfo.Groups.Any())
                throw new Exception(CoreText.NoAccessRights);

            CoreState = CoreState.LoadingDevice;
            // The device child container is created and configured on a thread-pool thread, and
            // the result is stored in the existing context.
            await Task.Run(() =>
            {
                _context.Container = _coreContainer.CreateChildContainer();
                _context.Container.Configure(_configExpression =>
                {
                    _configExpression.AddRegistry(new DeviceTypeRegistry(_deploymentInfo, deviceInfo, _auxiliaryTypes));
                });
            });
            try
            {
                // Any failure to resolve IDevice becomes one generic exception, and the inner
                // exception is not kept.
                _context.Device = _context.Container.GetInstance<IDevice>();
            }
            catch (Exception)
            {
                throw new Exception("The loaded device does not provide an IDevice implementation.");
            }

            // A device info without a default item leaves any earlier DefaultActivityInfo in
            // place.
            if (deviceInfo.DefaultItem != null)
            {
                _context.DefaultActivityInfo = deviceInfo.DefaultItem;
            }

            _context.DeviceInfo = deviceInfo;
        }

        /// <summary>
        /// Sticky activities and running tools declared by the device are stopped, the context is
        /// closed, and the connection is dropped. Whatever fails, the finally block disposes the
        /// device container and returns to Ready, passing through UnloadingDevice so
        /// listeners see the teardown.
        /// </summary>
        public async Task UnloadDeviceAsync(CancellationToken cancellationToken)
        {
            // Rejects Scanning, Connecting, Disconnecting, UnloadingDevice and the lifecycle
            // states outside a session.
            if(CoreState != CoreState.Connected && CoreState != CoreState.Disconnected && CoreState != CoreState.IdentifyingDevice && CoreState != CoreState.Ready && CoreState != CoreState.LoadingDevice )
                throw new InvalidOperationException();

            try
            {
                // Sticky activities are cancelled first, before the tools and the context closing
                // handler are torn down.
                await _executor.CancelAsync(CancelationMode.CancelSticky);

                // Tools are collected first and removed afterwards, because removing items from an
                // ObservableCollection while it is being enumerated throws. Only tools whose full
                // type name appears in the device's ToolInfos are stopped.
                var runningStickyTools = new List<ITool>();
                foreach (var tool in RunningTools)
                {
                    if (_context.DeviceInfo != null && _context.DeviceInfo.ToolInfos.Any(toolInfo => toolInfo.Type == tool.GetType().FullName))
                    {
                        runningStickyTools.Add(tool);
                    }
                }

                foreach (var tool in runningStickyTools)
                {
                    RunningTools.Remove(tool);
                    tool.Stop();
                }
                
                await PerformContextExitActions();

                // A device loaded offline has no connection, so nothing is closed.
                if (Connection != null)
                    await DisconnectInternal(cancellationToken);
                
            }
            finally
            {
                // UnloadingDevice is raised first so listeners see the teardown; then the device
                // container is disposed, the context is cleared, and the state ends as Ready.
                CoreState = CoreState.UnloadingDevice;
                _context?.Container?.Dispose();
                _context = null;
                CoreState = CoreState.Ready;
                // Forces a full collection once the device container has been released.
                GC.Collect();
            }            
        }

        /// <summary>
        /// A closing handler that throws is logged and does not stop the record service shutdown.
        /// </summary>
        private async Task PerformContextExitActions()
        {
            if (_context?.ClosingHandler != null)
            {
                try
                {
                    await _context.ClosingHandler(CancellationToken.None);
                }
                catch (Exception exg)
                {
                    Logger.Error("A context closing handler threw an exception", exg);
                }
            }
            // The cast throws when the resolved IRecordService is not a RecordService.
            await((RecordService)_coreContainer.GetInstance<IRecordService>()).Shutdown();
        }

        /// <summary>
        /// The executor is shut down before context exit actions run. Disconnect is only tried from
        /// Connected, and its failure is logged so the core container is still disposed.
        /// </summary>
        public async Task Shutdown()
        {
            await _executor.ShutdownAsync();

            await PerformContextExitActions();

            if (CoreState == CoreState.Connected)
            {
                try
                {
                    await DisconnectAsync(CancellationToken.None);
                }
                catch (Exception exh)
                {
                    Logger.Error("An exception was thrown during disconnect", exh);
                }
            }
            
            _coreContainer.Dispose();
            CoreState = CoreState.Shutdowned;

            Logger.Info("Core shutted down.");
        }

        #region IActivityFactory implementation
        /// <summary>
        /// Resolves by name from the device container when a device is loaded, and otherwise from
        /// the core container. Every failure is turned into a ConfigurationException.
        /// </summary>
        public T RetrieveInstance<T>(string name)
        {
            try
            {
                if (_context?.Container != null)
                {
                    return _context.Container.GetInstance<T>(name);
                }
                return _coreContainer.GetInstance<T>(name);
            }
            catch (StructureMapConfigurationException smce)
            {
                // StructureMap's own context text becomes the message, and the original exception
                // is kept as the inner exception.
                throw new ConfigurationException(smce.Context, smce);
            }
            catch (Exception e)
            {
                throw new ConfigurationException("The requested instance cannot be retrieved due to a configuration error", e);
            }
        }

        /// <summary>
        /// Same lookup as the name-only overload, but passes one explicit constructor argument,
        /// named argumentName, with the given value.
        /// </summary>
        public T RetrieveInstance<T>(string name, string argumentName, object argument)
        {
            try
            {
                if (_context?.Container != null)
                {
                    return _context.Container.With(argumentName).EqualTo(argument).GetInstance<T>(name);
                }
                return _coreContainer.With(argumentName).EqualTo(argument).GetInstance<T>(name);
            }
            catch (Exception e)
            {
                throw new ConfigurationException("The requested instance cannot be retrieved due to a configuration error", e);
            }
        }

        #endregion
        #region ICore implementation

        public IEnumerable<IToolInfo> ToolInfos { get; } = new List<IToolInfo>();

        /// <summary>
        /// Tracks started tools; a tool leaves it through StopTool, by reporting Stopped, or
        /// through UnloadDeviceAsync.
        /// </summary>
        public ObservableCollection<ITool> RunningTools { get; } = new ObservableCollection<ITool>();
               
        /// <summary>
        /// The duplicate check only catches a repeated start when the container returns an instance
        /// equal to one already running.
        /// </summary>
        public async Task StartToolAsync(string toolType)
        {            
            var tool = RetrieveInstance<ITool>(toolType);
            if (RunningTools.Contains(tool))
            {
                throw new InvalidOperationException("Tool " + toolType + " is already started.");
            }
            await tool.Start(CancellationToken.None);
            // A tool is subscribed and listed only after Start completes, so a Start that throws
            // leaves no trace in RunningTools.
            tool.PropertyChanged += Tool_PropertyChanged;
            RunningTools.Add(tool);
        }

        /// <summary>
        /// Resolves the tool again by type name, so it is only found running when the container
        /// returns the same instance that was started.
        /// </summary>
        public void StopTool(string toolType)
        {
            var tool = RetrieveInstance<ITool>(toolType);
            if (!RunningTools.Contains(tool))
            {
                throw new InvalidOperationException("Tool " + toolType + " is not running.");
            }
            RunningTools.Remove(tool);
            tool.Stop();
            tool.PropertyChanged -= Tool_PropertyChanged;
        }

        /// <summary>
        /// A tool that reports Stopped removes itself from RunningTools and is unsubscribed.
        /// </summary>
        private void Tool_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ToolState")
            {
                var finishedTool = (ITool)sender;
                if (finishedTool.ToolState == ToolState.Stopped)
                {
                    finishedTool.PropertyChanged -= Tool_PropertyChanged;
                    RunningTools.Remove(finishedTool);
                }
            }
        }
        #endregion

        /// <summary>
        /// Resolves an activity by its full type name, through the same container choice as
        /// RetrieveInstance.
        /// </summary>
        public IActivity CreateActivity(Type type)
        {
            return RetrieveInstance<IActivity>(type.FullName);
        }

        public string GetActivityDisplayName(Type type)
        {
            return GetActivityDisplayName(type.FullName);
        }

        /// <summary>
        /// Looks in the loaded device's groups first and then in its ungrouped items, and
        /// translates the first matching DisplayName. Any exception, including one from having no
        /// context, falls through to the next lookup and finally to an empty string.
        /// </summary>
        public string GetActivityDisplayName(string fullTypeName)
        {
            try
            {
                return LocalizationManager.Translate(_context.DeviceInfo.Groups.First(g => g.Items.Any(i => i.Type == fullTypeName)).Items.First(i => i.Type == fullTypeName).DisplayName);
            }
            catch (Exception)
            {
                try
                {
                    return LocalizationManager.Translate(_context.DeviceInfo.UnGroupedItems.First(i => i.Type == fullTypeName).DisplayName);
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        
        public void SetMenuVisibility(bool isVisible)
        {
            IsMenuVisible = isVisible;
        }

        /// <summary>
        /// Assigns the unchanged state back so CoreStateChanged fires; it does the same as
        /// UpdateCoreState.
        /// </summary>
        public void RefreshCoreState()
        {
            CoreState = _coreState;
        }

        public bool GetMenuVisibility()
        {
            return IsMenuVisible;
        }
    }
}
