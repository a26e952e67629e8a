/*
 * Exposes one service-interface device through the IConnection contract. Every device call runs
 * under a single-slot semaphore, so only one call is in progress at a time, and blocking device
 * calls are pushed onto the thread pool. The semaphore also serves as the open flag: CloseAsync,
 * Dispose and setting IsOpen to false each dispose it and set it to null. The method object
 * returned by ExecuteMethodAsync is kept for later CancelAsync and CleanUpAsync calls. A
 * PropertyChanged subscription on the device asks the core to disconnect when the device reports a
 * lost link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using ServiceDiscovery;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.ConnectorBaseClasses
{
    public class ServiceInterfaceConnection : IConnection, IDisposable
    {
        #region private members

        private readonly ICore _core;
        private readonly global::ServiceInterface.IDevice _device;
        private readonly ServiceDiscovery.ServiceDiscovery _serviceDiscovery;
        /// <summary>
        /// Holds the method object from the most recent ExecuteMethodAsync, which CancelAsync and
        /// CleanUpAsync act on. A new execution overwrites it, and CleanUpAsync resets it to null.
        /// </summary>
        private IMethod _method;
        /// <summary>
        /// Has one slot, so device calls are serialized. A null value means the connection is
        /// closed, and IsOpen reports exactly that.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private static readonly ILogger Logger = new Logger();

        #endregion

        /// <summary>
        /// The identification and the device must not be null. The subscription made here is
        /// removed again only in CloseAsync, not in Dispose.
        /// </summary>
        public ServiceInterfaceConnection(DeviceIdentification deviceIdentification, global::ServiceInterface.IDevice device, ICore core, ServiceDiscovery.ServiceDiscovery serviceDiscovery = null)
        {
            if (deviceIdentification == null)
            {
                throw new ArgumentNullException("deviceIdentification");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            DeviceIdentification = deviceIdentification;
            _device = device;
            _core = core;
            _serviceDiscovery = serviceDiscovery;

            _device.PropertyChanged += _device_PropertyChanged;
        }

        private void _device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // ist die Verbindung zum Gerät unterbrochen worden, d.h. ich möchte gerne ein Trennen aller Verbindungen erreichen
            // es muss aber getrennt werden, weil der ConnectionCloser nur prüft, ob er getrennt werden muss, das ist hier gerade passiert
            if (e.PropertyName != "IsConnected" || _device.IsConnected || _core.CoreState != CoreState.Connected) return;

            // The returned task is not awaited, so the event handler returns at once.
            _core.DisconnectAsync(CancellationToken.None);
        }
        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            // A second CloseAsync after a completed close finds the semaphore null and does
            // nothing.
            if (_semaphore == null || _device == null) return;

            // When the device is neither connected nor enabled, nothing is sent and the semaphore
            // stays alive, so IsOpen still reads true.
            if (!_device.IsConnected && !_device.IsEnabled) return;

            // Waits for any device call in progress to finish before teardown begins.
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                // save disconnect first
                // Rescue settlers will not leave service mode otherwise
                // so it will be a dead lock between the software and the device 
                // we hope now standard devices will leave service mode
                try
                {
                    await Task.Run(() => { _device?.LeaveService(); }, cancellationToken);

                    // A session is closed only when a non-empty token exists. A null token makes
                    // the comparison false.
                    if (_device?.SessionToken?.Length > 0)
                    {
                        await Task.Run(() => { _device?.CloseSession(); }, cancellationToken);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                finally
                {
                    if (_device != null)
                    {
                        // Unsubscribing before Disconnect keeps any IsConnected change raised by
                        // disconnecting from reaching the handler and calling the core's
                        // DisconnectAsync.
                        _device.PropertyChanged -= _device_PropertyChanged;
                        await Task.Run(() => { _device?.Disconnect(); }, cancellationToken);
                    }

                    // Advertising is stopped only when a discovery object was supplied and it is
                    // currently advertising.
                    if (_serviceDiscovery?.IsAdvertise == true)
                    {
                        await Task.Run(() => _serviceDiscovery.Stop(), cancellationToken);
                        Logger.Debug("Advertise service stopped!");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                // Runs after both the device teardown and the logging of any error. The semaphore
                // is released, then disposed and set to null, which marks the connection closed
                // for IsOpen and for later CloseAsync calls.
                _semaphore?.Release();
                _semaphore?.Dispose();
                _semaphore = null;
            }
        }

        /// <summary>
        /// Only drops the semaphore. It sends nothing to the device and leaves the PropertyChanged
        /// subscription in place; device teardown happens only in CloseAsync.
        /// </summary>
        public void Dispose()
        {
            _semaphore?.Dispose();
            _semaphore = null;
        }

        #region implementation of IConnection

        /// <summary>
        /// Unlike the other operations, the info call runs synchronously on the caller's thread
        /// while the semaphore is held. Task.FromResult only wraps the value it returns.
        /// </summary>
        public async Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                return await Task.FromResult(_device.GetInstrumentInfo().Name);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                // Takes the serial number of the first module. First throws
                // InvalidOperationException when ModuleInfos is empty, and the semaphore is still
                // released.
                return await Task.Run(() => _device.GetInstrumentInfo().ModuleInfos.First().SerialNumber, cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Follows the same pattern as the other operations: wait for the slot, run the device call
        /// on the thread pool, and release the slot in finally, even when the call throws.
        /// </summary>
        public async Task EnterServiceAsync(CancellationToken cancellationToken, string userName)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.EnterService(userName), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task LeaveServiceAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.LeaveService(), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IInstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                return await Task.Run(() => _device.GetInstrumentInfo(), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task StartSoftwareUpdate(CancellationToken cancellationToken, string filename)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                // The catch also swallows a cancellation raised when the token fires before the
                // task starts, so the caller sees success in every case.
                await Task.Run(() => _device.StartSoftwareUpdate(filename), cancellationToken);
            }
            catch (Exception)
            {
                // swallow, because the device will close the connecion and brake the filetransfer
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<byte[]> OpenSessionAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.OpenSession(), cancellationToken);
                // The token is read after OpenSession returns, while the semaphore is still held.
                // The same value is available later through SessionId.
                return _device.SessionToken;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task CloseSessionAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.CloseSession(), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IMethod> ExecuteMethodAsync(CancellationToken cancellationToken, string method, string comment)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                // Stored so that CancelAsync and CleanUpAsync can reach the running method object.
                _method = await Task.Run(() => _device.ExecuteMethod(method, comment), cancellationToken);
                return _method;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Reads the device directly without taking the semaphore.
        /// </summary>
        public byte[] SessionId => _device.SessionToken;

        public async Task CancelAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                // Does nothing when no method has been executed or when CleanUpAsync has already
                // cleared it.
                if (_method != null)
                {
                    await Task.Run(() => _method.Cancel(), cancellationToken);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task CleanUpAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                if (_method != null)
                {
                    await Task.Run(() => _method.Cleanup(), cancellationToken);
                }
            }
            finally
            {
                // Cleared in finally, so the reference is dropped even when Cleanup throws, and a
                // later CancelAsync does nothing.
                _method = null;

                _semaphore.Release();
            }
        }

        public async Task<IEnumerable<string>> GetListOfProperties(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                return await Task.Run(() => _device.GetListOfProperties(), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<object> GetProperty(CancellationToken cancellationToken, string path)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                return await Task.Run(() => _device.GetProperty(path), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task SetProperty(CancellationToken cancellationToken, string path, object value)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.SetProperty(path, value));
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IEnumerable<string>> GetListOfFiles(CancellationToken cancellationToken, DeviceFileSystem fileSystem)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                return await Task.Run(() => _device.GetListOfFiles(fileSystem), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task PushFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName, string localPath)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.PushFile(fileSystem, fileName, localPath), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task PullFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName, string localPath)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.PullFile(fileSystem, fileName, localPath), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public bool IsOpen
        {
            // True for as long as the semaphore exists.
            get => _semaphore != null;

            set
            {
                // Only false can be assigned. Assigning true throws, so a closed connection cannot
                // be reopened through this property.
                if (value) throw new InvalidOperationException();

                // If the connection was already closed by CloseAsync, Dispose or an earlier false,
                // nothing happens and ConnectionFailed is not raised, so the event fires at most
                // once.
                if (_semaphore == null) return;
                _semaphore.Dispose();
                _semaphore = null;

                try
                {
                    // An exception thrown by a subscriber is logged rather than passed back to the
                    // code that set IsOpen.
                    ConnectionFailed?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
        }

        public async Task DeleteFile(CancellationToken cancellationToken, DeviceFileSystem fileSystem, string fileName)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await Task.Run(() => _device.DeleteFile(fileSystem, fileName), cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Set once in the constructor and never null, because the constructor rejects null.
        /// </summary>
        public DeviceIdentification DeviceIdentification { get; }

        /// <summary>
        /// Raised only from the IsOpen setter, when an open connection is marked as not open.
        /// </summary>
        public event EventHandler ConnectionFailed;

        #endregion
    }
}
