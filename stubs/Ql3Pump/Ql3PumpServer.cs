// Stand-in for the LAN interface of the Ql3 pump module (the pressure pump peripheral of part 009):
// a TCP listener on the address of Ql3PumpSettings (127.0.0.1 unless set otherwise) that passes
// every received SICS line to a SimulatedQl3Pump and sends its reply lines back (CR LF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Ql3Pump
{
    /// <summary>
    /// Makes a <see cref="SimulatedQl3Pump"/> reachable over TCP. Several connections may be open;
    /// they share the pump.
    /// </summary>
    public class Ql3PumpServer : IDisposable
    {
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;
        private CancellationTokenSource _stop;

        public Ql3PumpServer(SimulatedQl3Pump pump)
        {
            Pump = pump ?? throw new ArgumentNullException(nameof(pump));
        }

        public SimulatedQl3Pump Pump { get; }

        /// <summary>
        /// The address listened on.
        /// </summary>
        public string Host => Pump.Settings.ListenAddress;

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
            _listener = new TcpListener(IPAddress.Parse(Pump.Settings.ListenAddress), Pump.Settings.Port);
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
                using (var reader = new StreamReader(stream, Encoding.ASCII))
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

                        var reply = Pump.Handle(line);
                        var text = new StringBuilder();
                        foreach (var replyLine in reply.Lines)
                        {
                            text.Append(replyLine).Append("\r\n");
                        }

                        var bytes = Encoding.ASCII.GetBytes(text.ToString());
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        if (reply.CloseConnection)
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
