using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.ConnectorBaseClasses;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication
{
    /// <summary>
    /// Base class for all device communication plugins.
    /// Provides access to device's ServiceInterfaceConnection.
    /// Handles triggering device and application synchronization.
    /// </summary>
    public abstract class BaseDeviceCommunication : IDeviceCommunication, ISharedExtension
    {
        #region Injected References
        /// <summary>
        /// Core owns the connection. The cached connection below is read again from core before
        /// commands, because a reconnect can replace it.
        /// </summary>
        private readonly ICore _core;
        private ServiceInterfaceConnection _connection;
        #endregion

        /// <summary>
        /// Checks if a device is compatible with this device communication plugin.
        /// </summary>
        /// <returns>True if the device is compatible, false otherwise.</returns>
        public abstract bool IsDeviceDetected();

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDeviceCommunication"/> class.
        /// </summary>
        /// <param name="core">Instance of Core.</param>
        /// <exception cref="ArgumentNullException">Core is null.</exception>
        public BaseDeviceCommunication(ICore core)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            // May be null if core has no ServiceInterfaceConnection yet. Commands call
            // UpdateConnection before use, and that throws in this case.
            ServiceInterfaceConnection serviceInterfaceConnection = core.Connection as ServiceInterfaceConnection;
            _core = core;
            _connection = serviceInterfaceConnection;
        }

        #endregion

        #region Disconnect & Reconnect
        /// <summary>
        /// Disconnects the application from the device.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        public async Task DisconnectAsync(CancellationToken cancellationToken)
        {
            await _core.DisconnectAsync(cancellationToken);
        }

        /// <summary>
        /// Reconnects the application to the device.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            await _core.ReconnectAsync(cancellationToken);
            // A reconnect can create a new connection object on core, so the cached reference is
            // refreshed.
            UpdateConnection();
        }
        #endregion

        #region OpenSession and EnterService
        /// <summary>
        /// Opens a session to the device.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <returns>The sessionId.</returns>
        /// <exception cref="CommandFailedException">When Connection is not valid or the OpenSessionAsync command fails.</exception>
        public async Task<string> OpenSession(CancellationToken cancellationToken)
        {
            // Every failure, including a null connection or a null session id, reaches the caller
            // as a CommandFailedException carrying the original message.
            try
            {
                UpdateConnection();
                byte[] sessionID = await _connection.OpenSessionAsync(cancellationToken);
                if (sessionID != null)
                {
                    // The session bytes are turned into uppercase hex, two characters per byte.
                    // For example {0x0A, 0xFF} becomes "0AFF".
                    return string.Concat(sessionID.Select(b => b.ToString("X2"))).ToString();
                }

                throw new CommandFailedException();
            }
            catch (Exception e)
            {
                // The connection is dropped only when core has reached the error state. Ordinary
                // command failures leave it open.
                if (_core.CoreState == CoreState.Error)
                {
                    await DisconnectAsync(cancellationToken);
                }
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Enters service mode to the device.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="userName">The user name in use by the application.</param>
        /// <exception cref="CommandFailedException">When Connection is not valid or the EnterServiceAsync command fails.</exception>
        public async Task EnterServiceAsync(CancellationToken cancellationToken, string userName)
        {
            try
            {
                // UpdateConnection is not called here, so this uses the connection cached at the
                // last refresh.
                await _connection.EnterServiceAsync(cancellationToken, userName);
            }
            catch (Exception e)
            {
                if (_core.CoreState == CoreState.Error)
                {
                    await DisconnectAsync(cancellationToken);
                }
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Leaves service mode of the device.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <exception cref="CommandFailedException">When Connection is not valid or the LeaveServiceAsync command fails.</exception>
        public async Task LeaveServiceAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _connection.LeaveServiceAsync(cancellationToken);
            }
            catch (Exception e)
            {
                if (_core.CoreState == CoreState.Error)
                {
                    await DisconnectAsync(cancellationToken);
                }
                throw new CommandFailedException(e.Message);
            }
        }
        #endregion

        #region Device communication

        /// <summary>
        /// The GetInstrumentInfo command has the purpose to provide the host with identification information about the device. 
        /// Some devices have the same software running but are different at the hardware level. This kind of information allows the host to enable or disable some functionalities.
        /// Typically such information is present in the device identification flag.
        /// The connector prepares the connection to the device for the next command.
        /// This command is mandatory in order to identify the type of device connected to the host.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <returns>The InstrumentInfo.</returns>
        /// <exception cref="CommandFailedException">When the GetInstrumentInfo command fails.</exception>
        public async Task<IInstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Opens a session and enters service mode first if there is no session yet. Device
                // commands below rely on this.
                await PerformConnectionCheck(cancellationToken);
                return await _connection.GetInstrumentInfoAsync(cancellationToken);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Performs a device software update.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="filename">The software update filename to load (including path to file).</param>
        /// <exception cref="CommandFailedException">When the StartSoftwareUpdate command fails.</exception>
        public async Task StartSoftwareUpdate(CancellationToken cancellationToken, string filename)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                await _connection.StartSoftwareUpdate(cancellationToken, filename);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Executes the method passed as input.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="method">A .lms file or text that represents a valid method.</param>
        /// <param name="comment">A comment that shows up in the measurement result.</param>
        /// <returns>The IMethod object with information about the results.</returns>
        /// <exception cref="CommandFailedException">When the ExecuteMethod command fails.</exception>
        public async Task<IMethod> ExecuteMethodAsync(CancellationToken cancellationToken, string method, string comment)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                return await _connection.ExecuteMethodAsync(cancellationToken, method, comment);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Requests termination of any long - running command.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <exception cref="CommandFailedException">When the Cancel command fails.</exception>
        public async Task CancelAsync(CancellationToken cancellationToken)
        {
            try
            {
                // No connection check is made here, so cancel and clean-up never open a new
                // session.
                await _connection.CancelAsync(cancellationToken);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Signals the device to release all temporary resources (e.g. streaming) allocated by previous commands.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <exception cref="CommandFailedException">When the CleanUp command fails.</exception>
        public async Task CleanUpAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _connection.CleanUpAsync(cancellationToken);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Returns a list with all base properties.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <returns>A list of base properties represented by strings.</returns>
        /// <exception cref="CommandFailedException">When the GetListOfProperties command fails.</exception>
        public async Task<System.Collections.Generic.IEnumerable<string>> GetListOfProperties(CancellationToken cancellationToken)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                return await _connection.GetListOfProperties(cancellationToken);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Gets the value of a device property.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="propertyName">The name of the device property.</param>
        /// <returns>An object representing the property value.</returns>
        /// <exception cref="CommandFailedException">When the GetProperty command fails.</exception>
        public async Task<object> GetProperty(CancellationToken cancellationToken, string propertyName)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                // The cast expects the connection to return a Task<object>. Any other return type
                // fails the cast and is reported as CommandFailedException.
                return await (Task<object>)_connection.GetProperty(cancellationToken, propertyName);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Sets the value of a device property
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="path">The name of the device property including it's path.</param>
        /// <param name="value">An object representing the property value.</param>
        /// <exception cref="CommandFailedException">When the SetProperty command fails.</exception>
        public async Task SetProperty(CancellationToken cancellationToken, string path, object value)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                await _connection.SetProperty(cancellationToken, path, value);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Gets the list of file names from the given file system.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="fileSystem">Enum with available file systems.</param>
        /// <returns>A list of file names represented by strings.</returns>
        /// <exception cref="CommandFailedException">When the GetListOfFiles command fails.</exception>
        public async Task<System.Collections.Generic.IEnumerable<string>> GetListOfFiles(CancellationToken cancellationToken, DeviceFileSystem fileSystem)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                return await _connection.GetListOfFiles(cancellationToken, fileSystem);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Pushes a single file to a given file system.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="fileSystem">Enum with available file systems.</param>
        /// <param name="fileName">The file name without path to it.</param>
        /// <param name="localPath">Path to the device file.</param>
        /// <exception cref="CommandFailedException">When the PushFile command fails.</exception>
        public async Task PushFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName, string localPath)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                await _connection.PushFile(cancellationToken, fileSystem, fileName, localPath);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Pulls a single file from a given file system.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="fileSystem">Enum with available file systems.</param>
        /// <param name="fileName">The file name without path to it.</param>
        /// <param name="localPath">Path to the local file.</param>
        /// <exception cref="CommandFailedException">When the PullFile command fails.</exception>
        public async Task PullFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName, string localPath)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                await _connection.PullFile(cancellationToken, fileSystem, fileName, localPath);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Deletes a single file from a given file system.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <param name="fileSystem">Enum with available file systems.</param>
        /// <param name="fileName">The file name without path to it.</param>
        /// <exception cref="CommandFailedException">When the DeleteFile command fails.</exception>
        public async Task DeleteFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName)
        {
            try
            {
                await PerformConnectionCheck(cancellationToken);
                await _connection.DeleteFile(cancellationToken, fileSystem, fileName);
            }
            catch (Exception e)
            {
                throw new CommandFailedException(e.Message);
            }
        }

        /// <summary>
        /// Performs a connection check before executing an available functionality. Opens session and enters service if necessary.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken.</param>
        /// <exception cref="CommandFailedException">When a command fails.</exception>
        public async Task PerformConnectionCheck(CancellationToken cancellationToken)
        {
            // Throws CommandFailedException when core has no ServiceInterfaceConnection, which
            // stops the command before any session is opened.
            UpdateConnection();
            // A null SessionId means no open session. The session is opened first because entering
            // service mode needs it.
            if (SessionId == null)
            {
                await OpenSession(cancellationToken);
                // Service mode is entered under the display name of the current core session user.
                await EnterServiceAsync(cancellationToken, _core.Session.User.DisplayName);
            }
        }
        #endregion

        #region Private/Protected

        private void UpdateConnection()
        {
            ServiceInterfaceConnection serviceInterfaceConnection = _core.Connection as ServiceInterfaceConnection;

            if (serviceInterfaceConnection == null)
            {
                throw new CommandFailedException();
            }
            _connection = serviceInterfaceConnection;
        }
        #endregion

        /// <summary>
        /// Gets the sessionId.
        /// </summary>
        public byte[] SessionId
        {
            // Null when no connection is cached or the connection holds no session.
            get { return _connection?.SessionId; }
        }
    }
}
