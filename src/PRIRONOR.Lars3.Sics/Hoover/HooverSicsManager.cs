using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Sics.Hoover
{
    /// <summary>
    /// Takes over the interface of the connected SICS balance for a Hoover run. The balance's own
    /// processor is disconnected and a processor of its own reads the interface through a proxy
    /// that also hands every received chunk to the attached listeners while the stream runs, so
    /// commands (weights, draft shield, routing) can be sent while frames arrive.
    /// The stream is started with <see cref="StartCommand"/> and the channels, stopped with
    /// <see cref="StopCommand"/>; XM0001 reads its parameters (see HooverCore). Weights move with
    /// XP0328, the draft shield with WS, the beeper with M12.
    /// </summary>
    public class HooverSicsManager : IHooverSicsManager, ISharedExtension
    {
        /// <summary>
        /// Starts the stream; its argument is the bit set of the channels.
        /// </summary>
        public const string StartCommand = "XM0002";

        /// <summary>
        /// Stops the stream.
        /// </summary>
        public const string StopCommand = "XM0003";

        /// <summary>
        /// Routes the following commands to another device; its argument is the device address.
        /// </summary>
        public const string RouteCommand = "XM0004";

        private const string BuiltInWeightsCommand = "XP0328";
        private const string DraftShieldCommand = "WS";
        private const string BeepCommand = "M12";

        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly List<IHooverReplyListener> _listeners = new List<IHooverReplyListener>();
        private SicsProcessor _originalProcessor;
        private SicsProcessor _internalProcessor;
        private volatile bool _streaming;

        public HooverSicsManager(ICore core)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));

            _core = core;
        }

        /// <summary>
        /// The processor on the taken-over interface; before ConnectAsync (e.g. while the
        /// parameters are read) the processor of the balance's own connection.
        /// </summary>
        public ISicsClient InternalSicsProcessor
        {
            get
            {
                if (_internalProcessor != null)
                {
                    return _internalProcessor;
                }

                var connection = _core.Connection as SicsConnection;
                if (connection == null)
                {
                    throw new ConnectorException("No SICS balance is connected.");
                }

                return connection.Processor;
            }
        }

        public async Task<bool> ConnectAsync(CancellationToken cancellationToken)
        {
            var connection = _core.Connection as SicsConnection;
            if (connection == null)
            {
                return false;
            }

            try
            {
                _originalProcessor = connection.Processor;
                await _originalProcessor.Disconnect();
                // Lets the reader of the closed connection end before the interface is opened
                // again.
                await Task.Delay(100, cancellationToken);
                _internalProcessor = new SicsProcessor(new StreamTap(_originalProcessor.SerialInterface, this));
                await _internalProcessor.Connect(cancellationToken);
                return true;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        public async Task<bool> ReconnectToOriginalInterfaceAsync(CancellationToken cancellationToken)
        {
            _streaming = false;
            try
            {
                if (_internalProcessor != null)
                {
                    await _internalProcessor.Disconnect();
                    _internalProcessor = null;
                    await Task.Delay(100, cancellationToken);
                }

                if (_originalProcessor != null)
                {
                    await _originalProcessor.Connect(cancellationToken);
                    _originalProcessor = null;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        public void AttachReplyListener(IHooverReplyListener listener)
        {
            lock (_listeners)
            {
                if (!_listeners.Contains(listener))
                {
                    _listeners.Add(listener);
                }
            }
        }

        public void DetachListener(IHooverReplyListener listener)
        {
            lock (_listeners)
            {
                _listeners.Remove(listener);
            }
        }

        public async Task StartHooveringAsync(int channels, CancellationToken cancellationToken)
        {
            // Set before the command: the balance may send the first frames right after its
            // acknowledgement.
            _streaming = true;
            try
            {
                await new StatusCommand(InternalSicsProcessor, StartCommand).AddArgument(channels).ExecuteAsync(cancellationToken);
            }
            catch
            {
                _streaming = false;
                throw;
            }
        }

        public async Task StopHooveringAsync(CancellationToken cancellationToken)
        {
            await new StatusCommand(InternalSicsProcessor, StopCommand).ExecuteAsync(cancellationToken);
            _streaming = false;
        }

        public Task MoveInternalWeightUpAsync(CancellationToken cancellationToken)
        {
            return MoveBuiltInWeights(0, cancellationToken);
        }

        public Task MoveInternalWeighDownAsync(CancellationToken cancellationToken)
        {
            return MoveBuiltInWeights(3, cancellationToken);
        }

        public Task MoveInternalFirstWeighDownAsync(CancellationToken cancellationToken)
        {
            return MoveBuiltInWeights(1, cancellationToken);
        }

        public Task MoveInternalSecondWeighDownAsync(CancellationToken cancellationToken)
        {
            return MoveBuiltInWeights(2, cancellationToken);
        }

        public Task OpenWindshieldAsync(CancellationToken cancellationToken)
        {
            return new StatusCommand(InternalSicsProcessor, DraftShieldCommand).AddArgument(1).ExecuteAsync(cancellationToken);
        }

        public Task OpenWindshieldRAndDModeAsync(int doorMode, CancellationToken cancellationToken)
        {
            return new StatusCommand(InternalSicsProcessor, DraftShieldCommand).AddArgument(doorMode).ExecuteAsync(cancellationToken);
        }

        public Task CloseWindshieldAsync(CancellationToken cancellationToken)
        {
            return new StatusCommand(InternalSicsProcessor, DraftShieldCommand).AddArgument(0).ExecuteAsync(cancellationToken);
        }

        public Task Beep(int count, CancellationToken cancellationToken)
        {
            return new StatusCommand(InternalSicsProcessor, BeepCommand).AddArgument(count).ExecuteAsync(cancellationToken);
        }

        public Task RouteAsync(string deviceId, CancellationToken cancellationToken)
        {
            // The address comes with its separator (" 11", " -1").
            return new StatusCommand(InternalSicsProcessor, RouteCommand).AddArgumentNoQuotes(deviceId).ExecuteAsync(cancellationToken);
        }

        private Task MoveBuiltInWeights(int position, CancellationToken cancellationToken)
        {
            // Moving the weights takes a while.
            return new StatusCommand(InternalSicsProcessor, BuiltInWeightsCommand) { TimeoutMs = 60000 }.AddArgument(position).ExecuteAsync(cancellationToken);
        }

        private void OnReceived(byte[] buffer, int count)
        {
            if (!_streaming || count <= 0)
            {
                return;
            }

            IHooverReplyListener[] listeners;
            lock (_listeners)
            {
                listeners = _listeners.ToArray();
            }

            foreach (var listener in listeners)
            {
                var data = new byte[count];
                Array.Copy(buffer, data, count);
                listener.OnHooverReplyReceived(data);
            }
        }

        /// <summary>
        /// The balance's interface as the Hoover processor reads it: every chunk read also goes
        /// to the manager.
        /// </summary>
        private sealed class StreamTap : ISerialInterface
        {
            private readonly ISerialInterface _inner;
            private readonly HooverSicsManager _manager;

            public StreamTap(ISerialInterface inner, HooverSicsManager manager)
            {
                _inner = inner;
                _manager = manager;
            }

            public string Name => _inner.Name;

            public bool IsOpen => _inner.IsOpen;

            public Task Open()
            {
                return _inner.Open();
            }

            public Task Close()
            {
                return _inner.Close();
            }

            public int Read(byte[] buffer)
            {
                int count = _inner.Read(buffer);
                _manager.OnReceived(buffer, count);
                return count;
            }

            public Task WriteAsync(byte[] buffer, object options = null)
            {
                return _inner.WriteAsync(buffer, options);
            }

            public void Dispose()
            {
                // The interface belongs to the balance's own connection, which is reconnected
                // afterwards.
            }
        }
    }
}
