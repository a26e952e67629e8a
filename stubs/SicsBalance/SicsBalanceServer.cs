// Stand-in for the LAN interface of a laboratory balance with the SICS text interface: a TCP
// listener on the address of SimulatedBalanceSettings (127.0.0.1 unless set otherwise) that passes
// every received line to a SimulatedBalance and sends its reply lines back (CR LF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SicsBalance
{
    /// <summary>
    /// Makes a <see cref="SimulatedBalance"/> reachable over TCP. Several connections may be open;
    /// they share the balance.
    /// </summary>
    public class SicsBalanceServer : IDisposable
    {
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;
        private CancellationTokenSource _stop;

        public SicsBalanceServer(SimulatedBalance balance)
        {
            Balance = balance ?? throw new ArgumentNullException(nameof(balance));
        }

        public SimulatedBalance Balance { get; }

        /// <summary>
        /// The address listened on.
        /// </summary>
        public string Host => Balance.Settings.ListenAddress;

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
            _listener = new TcpListener(IPAddress.Parse(Balance.Settings.ListenAddress), Balance.Settings.Port);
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

                        var reply = Balance.Handle(line);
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
