/*
 * Wraps a serial interface so observers can follow its traffic: reads and writes pass through to
 * the wrapped interface, and each registered listener is shown the bytes. Open, Close, Dispose,
 * Name and IsOpen forward unchanged. Listeners can be attached and detached from any thread, and
 * each transfer notifies a snapshot of the list taken under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Core
{
    // Wraps a serial interface for communication observation purposes and provides means for connecting observers.
    public class SerialInterfaceTap : ISerialInterfaceTap
    {
        private static readonly ILogger Logger = new Logger();

        private readonly ISerialInterface _serialInterface;
        /// <summary>
        /// Guarded by _lock; during I/O it is only copied, never enumerated directly.
        /// </summary>
        private readonly IList<ISerialInterfaceTapListener> _listeners = new List<ISerialInterfaceTapListener>();
        private readonly object _lock = new object();

        public string Name => _serialInterface.Name;

        public bool IsOpen => _serialInterface.IsOpen;

        public SerialInterfaceTap(ISerialInterface serialInterface)
        {
            if (serialInterface == null)
            {
                throw new ArgumentNullException(nameof(serialInterface));
            }

            _serialInterface = serialInterface;
        }

        // Open wrapped serial interface.
        public Task Open()
        {
            return _serialInterface.Open();
        }

        // Close wrapped serial interface.
        public Task Close()
        {
            return _serialInterface.Close();
        }

        // Read from wrapped serial interface and notify observers with received data.
        public int Read(byte[] buffer)
        {
            // Listeners are notified after the read with the count actually read, so only the
            // first actualLength bytes of the shared buffer are new data.
            var actualLength = _serialInterface.Read(buffer);

            ISerialInterfaceTapListener[] currentListeners;

            lock (_lock)
            {
                // Snapshot taken under the lock, so listeners added or removed during
                // notification, even from inside a callback, don't break the loop.
                currentListeners = _listeners.ToArray();
            }

            foreach (var listener in currentListeners)
            {
                try
                {
                    listener.OnReceive(buffer, actualLength);
                }
                catch (Exception x)
                {
                    // A failing listener is logged and skipped, so later listeners still run and
                    // the read result still reaches the caller.
                    Logger.Error(x);
                };
            }

            return actualLength;
        }

        // Notify observers with transmitted data and forward it to wrapped serial interface.
        public Task WriteAsync(byte[] buffer, object options)
        {
            ISerialInterfaceTapListener[] currentListeners;

            lock (_lock)
            {
                currentListeners = _listeners.ToArray();
            }

            foreach (var listener in currentListeners)
            {
                try
                {
                    // Listeners see the whole buffer before it is sent, so they are notified even
                    // if the write then fails.
                    listener.OnTransmit(buffer, buffer.Length);
                }
                catch (Exception x)
                {
                    Logger.Error(x);
                }
            }

            return _serialInterface.WriteAsync(buffer, options);
        }

        // Attach observer to tapped serial interface.
        public void AttachListener(ISerialInterfaceTapListener listener)
        {
            lock (_lock)
            {
                _listeners.Add(listener);
            }
        }

        // Detach observer from tapped serial interface.
        public void DetachListener(ISerialInterfaceTapListener listener)
        {
            lock (_lock)
            {
                _listeners.Remove(listener);
            }
        }

        // Dispose wrapped serial interface.
        public void Dispose()
        {
            _serialInterface.Dispose();
        }
    }
}
