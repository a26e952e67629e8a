// Stand-in for the command interface of the checkweigher that parts 005 and 011 service: a TCP
// listener on the address of SimulatedCheckweigherSettings (127.0.0.1 unless set otherwise) that
// passes every received line (one JSON command, CR LF) to a SimulatedCheckweigher and sends its
// reply line back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CheckweigherSimulation
{
    /// <summary>
    /// Makes a <see cref="SimulatedCheckweigher"/> reachable over TCP. Several connections may be
    /// open; they share the checkweigher.
    /// </summary>
    public class CheckweigherServer : IDisposable
    {
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;
        private CancellationTokenSource _stop;

        public CheckweigherServer(SimulatedCheckweigher checkweigher)
        {
            Checkweigher = checkweigher ?? throw new ArgumentNullException(nameof(checkweigher));
        }

        public SimulatedCheckweigher Checkweigher { get; }

        /// <summary>
        /// The address listened on.
        /// </summary>
        public string Host => Checkweigher.Settings.ListenAddress;

        /// <summary>
        /// The port listened on (known after <see cref="Start"/>).
        /// </summary>
        public int Port { get; private set; }

        public void Start()
        {
            if (_listener != null)
            {
                return;
            }

            _stop = new CancellationTokenSource();
            _listener = new TcpListener(IPAddress.Parse(Checkweigher.Settings.ListenAddress), Checkweigher.Settings.Port);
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
                using (var reader = new StreamReader(stream, new UTF8Encoding(false)))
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

                        var bytes = Encoding.UTF8.GetBytes(Checkweigher.Handle(line) + "\r\n");
                        await stream.WriteAsync(bytes, 0, bytes.Length);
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
