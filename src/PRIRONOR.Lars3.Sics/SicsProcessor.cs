using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// SICS client over a byte interface (serial port, USB port or TCP connection). A reader
    /// thread splits the received bytes into lines; the command that is waiting processes them in
    /// the caller's context. Commands run one at a time.
    /// </summary>
    public class SicsProcessor : ISicsClient, ISicsProcessor, IDisposable
    {
        /// <summary>
        /// Line convention of the other side.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// SICS: lines end with CR LF.
            /// </summary>
            Sics,

            /// <summary>
            /// The reduced SICS of the boot monitor: lines end with CR.
            /// </summary>
            SirabLight
        }

        /// <summary>
        /// The command that unlocks a command set; its argument is the number of the set.
        /// </summary>
        public const string UnlockCommandCode = "XU0000";

        private static readonly ILogger Logger = new Logger();

        private readonly ISerialInterface _serialInterface;
        private readonly Mode _mode;
        private readonly SemaphoreSlim _commandLock = new SemaphoreSlim(1, 1);
        private readonly HashSet<CommandSet> _unlockedCommandSets = new HashSet<CommandSet>();
        private Thread _readerThread;
        private volatile bool _running;
        private volatile PendingCommand _pending;

        public SicsProcessor(ISerialInterface serialInterface, Mode mode = Mode.Sics)
        {
            if (serialInterface == null) throw new ArgumentNullException(nameof(serialInterface));

            _serialInterface = serialInterface;
            _mode = mode;
        }

        /// <summary>
        /// Raised on the reader thread when the interface closed while the processor was
        /// connected.
        /// </summary>
        public event EventHandler ConnectionLost;

        public ISerialInterface SerialInterface => _serialInterface;

        public bool IsConnected => _running && _serialInterface.IsOpen;

        /// <summary>
        /// Opens the interface if needed and starts reading from it.
        /// </summary>
        public async Task Connect(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!_serialInterface.IsOpen)
            {
                await _serialInterface.Open();
            }

            if (!_running)
            {
                _running = true;
                lock (_unlockedCommandSets)
                {
                    _unlockedCommandSets.Clear();
                }
                _readerThread = new Thread(ReadLoop) { IsBackground = true, Name = "SICS " + _serialInterface.Name };
                _readerThread.Start();
            }
        }

        /// <summary>
        /// Stops reading and closes the interface; a waiting command fails with a
        /// ConnectorException.
        /// </summary>
        public async Task Disconnect()
        {
            _running = false;
            await _serialInterface.Close();
            _pending?.Fail(new ConnectorException("The SICS connection was closed."));
        }

        public async Task ExecuteCommandAsync(SicsCommand command, CancellationToken cancellationToken, bool requiresExclusiveAccess = false,
            bool useInterlock = false, bool wait = true, bool requiresLogon = false)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));

            if (requiresLogon)
            {
                await EnsureUnlockedAsync(CommandSet.Service, cancellationToken);
            }

            // Every command holds the lock for its whole exchange, so exclusive access and the
            // interlock are always given.
            await _commandLock.WaitAsync(cancellationToken);
            try
            {
                if (!IsConnected)
                {
                    throw new ConnectorException("The SICS connection is not open.");
                }

                var pending = new PendingCommand();
                _pending = pending;
                var line = command.RequestLine + (_mode == Mode.SirabLight ? "\r" : "\r\n");
                Logger.Debug("SICS > " + command.RequestLine);
                await _serialInterface.WriteAsync(Encoding.ASCII.GetBytes(line));
                if (!wait)
                {
                    return;
                }

                using (var timeout = new CancellationTokenSource(command.TimeoutMs > 0 ? command.TimeoutMs : Timeout.Infinite))
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token))
                {
                    State state;
                    do
                    {
                        Response response;
                        try
                        {
                            response = await pending.TakeAsync(linked.Token);
                        }
                        catch (OperationCanceledException) when (timeout.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
                        {
                            throw new TimeoutException("No complete reply to " + command.RequestCode + " within " + command.TimeoutMs + " ms.");
                        }

                        state = command.HandleResponse(response);
                    } while (state != State.Finished);
                }
            }
            finally
            {
                _pending = null;
                _commandLock.Release();
            }
        }

        public Task<T> ExecuteSingleReadCommand<T>(string command, bool requiresExclusiveAccess, CancellationToken cancellationToken)
        {
            return new SingleReadCommand<T>(this, ConvertValue<T>, command).ExecuteAsync(cancellationToken, requiresExclusiveAccess);
        }

        public async Task UnlockCommandSet(CancellationToken cancellationToken, CommandSet commandSet)
        {
            await new StatusCommand(this, UnlockCommandCode).AddArgument((int)commandSet).ExecuteAsync(cancellationToken, true);
            lock (_unlockedCommandSets)
            {
                _unlockedCommandSets.Add(commandSet);
            }
        }

        public void Dispose()
        {
            _running = false;
            _serialInterface.Dispose();
        }

        private async Task EnsureUnlockedAsync(CommandSet commandSet, CancellationToken cancellationToken)
        {
            bool unlocked;
            lock (_unlockedCommandSets)
            {
                unlocked = _unlockedCommandSets.Contains(commandSet);
            }

            if (!unlocked)
            {
                await UnlockCommandSet(cancellationToken, commandSet);
            }
        }

        private static T ConvertValue<T>(IReadOnlyList<string> data)
        {
            if (data.Count < 2)
            {
                return default(T);
            }

            try
            {
                if (typeof(T) == typeof(bool))
                {
                    return (T)(object)(data[1] == "1" || string.Equals(data[1], "true", StringComparison.OrdinalIgnoreCase));
                }

                return (T)Convert.ChangeType(data[1], typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new ResponseParsingException("The value " + data[1] + " cannot be read as " + typeof(T).Name, e);
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[1024];
            var line = new StringBuilder();
            while (_running)
            {
                int count;
                try
                {
                    count = _serialInterface.Read(buffer);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    count = 0;
                }

                if (count == 0)
                {
                    if (!_serialInterface.IsOpen)
                    {
                        break;
                    }

                    continue;
                }

                for (int i = 0; i < count; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\r' || c == '\n')
                    {
                        if (line.Length > 0)
                        {
                            Dispatch(line.ToString());
                            line.Clear();
                        }
                    }
                    else
                    {
                        line.Append(c);
                    }
                }
            }

            if (_running)
            {
                // The other side closed the link.
                _running = false;
                _pending?.Fail(new ConnectorException("The SICS connection was lost."));
                ConnectionLost?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Dispatch(string line)
        {
            Logger.Debug("SICS < " + line);
            var pending = _pending;
            if (pending == null)
            {
                // Nothing waits for it, e.g. a late line of a command sent without waiting.
                return;
            }

            pending.Add(Response.Parse(line));
        }

        /// <summary>
        /// The reply lines of the command that is being executed.
        /// </summary>
        private sealed class PendingCommand
        {
            private readonly ConcurrentQueue<Response> _responses = new ConcurrentQueue<Response>();
            private readonly SemaphoreSlim _available = new SemaphoreSlim(0);
            private volatile Exception _failure;

            public void Add(Response response)
            {
                _responses.Enqueue(response);
                _available.Release();
            }

            public void Fail(Exception failure)
            {
                _failure = failure;
                _available.Release();
            }

            public async Task<Response> TakeAsync(CancellationToken cancellationToken)
            {
                await _available.WaitAsync(cancellationToken);
                Response response;
                if (_responses.TryDequeue(out response))
                {
                    return response;
                }

                throw _failure;
            }
        }
    }
}
