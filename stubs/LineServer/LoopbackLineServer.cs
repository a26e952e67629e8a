// The shared TCP line listener of the simulated devices (stubs/Ql3Pump, stubs/SicsBalance,
// stubs/Checkweigher): listens on the address and port their settings give (127.0.0.1 unless set
// otherwise), accepts several connections and hands every non-empty received line to the device;
// the reply text goes back on the same connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LineServer
{
    /// <summary>
    /// Makes a simulated device reachable over TCP, one command per line. Several connections may
    /// be open; they share the device.
    /// </summary>
    public abstract class LoopbackLineServer : IDisposable
    {
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly Encoding _encoding;
        private TcpListener _listener;
        private CancellationTokenSource _stop;

        /// <param name="encoding">The encoding of the received lines and of the replies.</param>
        protected LoopbackLineServer(Encoding encoding)
        {
            _encoding = encoding;
        }

        /// <summary>
        /// The address listened on.
        /// </summary>
        public abstract string Host { get; }

        /// <summary>
        /// The port listened on (known after <see cref="Start"/>).
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// The port asked for at <see cref="Start"/> (0 takes a free port).
        /// </summary>
        protected abstract int ListenPort { get; }

        public void Start()
        {
            if (_listener != null)
            {
                return;
            }

            _stop = new CancellationTokenSource();
            _listener = new TcpListener(IPAddress.Parse(Host), ListenPort);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(() => AcceptLoop(_listener, _stop.Token));
        }

        public void Stop()
        {
            _stop?.Cancel();
            _listener?.Stop();
            _listener = null;
            lock (_clients)
            {
                foreach (var client in _clients)
                {
                    client.Dispose();
                }

                _clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Answers one received line.
        /// </summary>
        /// <param name="line">The line, without its line end.</param>
        /// <param name="closeConnection">Set to close the connection after the reply is sent.</param>
        /// <returns>The text to send back, line ends included.</returns>
        protected abstract string Answer(string line, out bool closeConnection);

        private async Task AcceptLoop(TcpListener listener, CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                lock (_clients)
                {
                    _clients.Add(client);
                }

                _ = Task.Run(() => Serve(client, stop));
            }
        }

        private async Task Serve(TcpClient client, CancellationToken stop)
        {
            try
            {
                using (client)
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, _encoding))
                {
                    while (!stop.IsCancellationRequested)
                    {
                        var line = await reader.ReadLineAsync();
                        if (line == null)
                        {
                            return;
                        }

                        if (line.Trim().Length == 0)
                        {
                            continue;
                        }

                        var bytes = _encoding.GetBytes(Answer(line, out var closeConnection));
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        if (closeConnection)
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed by the other side or by Stop.
            }
            finally
            {
                lock (_clients)
                {
                    _clients.Remove(client);
                }
            }
        }
    }
}
