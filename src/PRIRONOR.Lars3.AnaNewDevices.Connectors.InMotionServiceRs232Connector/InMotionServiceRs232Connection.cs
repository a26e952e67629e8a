/*
 * Wraps a CInMotionService as the open connection for one identified device. A single-slot
 * SemaphoreSlim serves both as the lock around disconnect and as the open flag: the connection
 * counts as open while the semaphore exists. CloseAsync disconnects under the semaphore and then
 * drops it. Setting IsOpen to false drops the semaphore without disconnecting and raises
 * ConnectionFailed instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceRs232Connector
{
    public class InMotionServiceRs232Connection : IConnection, IDisposable
    {
        private static  readonly ILogger Logger = new Logger();
        private readonly CInMotionService _inMotionService;

        /// <summary>
        /// Only deviceIdentification is null-checked; inMotionService is stored as given and used
        /// later by CloseAsync.
        /// </summary>
        public InMotionServiceRs232Connection(DeviceIdentification deviceIdentification, CInMotionService inMotionService)
        {
            if (deviceIdentification == null )
                throw new ArgumentNullException(nameof(deviceIdentification));
            DeviceIdentification =  deviceIdentification;
            _inMotionService = inMotionService;
        }

        public void Dispose()
        {
            _semaphore?.Dispose();
            _semaphore = null;
        }

        public event EventHandler ConnectionFailed;

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            if (_semaphore != null)
            {
                await _semaphore.WaitAsync(cancellationToken);
                // Disconnect errors are logged, not rethrown, so the finally block still tears the
                // semaphore down and IsOpen turns false.
                try
                {
                    _inMotionService.disconnect();
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                finally
                {
                    _semaphore?.Release();
                    _semaphore?.Dispose();
                    _semaphore = null;
                }
            }
        }

        public bool IsOpen
        {
            get => _semaphore != null;
            // Only false may be assigned, and true throws. On an open connection, false disposes
            // the semaphore and raises ConnectionFailed once; on a closed one, it does nothing.
            set
            {
                if (value)
                    throw new InvalidOperationException();
                if (_semaphore == null)
                    return;
                _semaphore.Dispose();
                _semaphore = null;
                // Handler exceptions are logged here, so marking the connection failed never
                // throws back to the caller.
                var connectionFailed = ConnectionFailed;
                if (connectionFailed != null)
                {
                    try
                    {
                        connectionFailed(this, EventArgs.Empty);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }
            }
        }

        public DeviceIdentification DeviceIdentification { get; }

        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    }
}
