using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// A TCP connection to the SICS port of a LAN balance as byte interface of a SICS processor.
    /// Read blocks until data arrives and returns 0 once the balance closed the connection.
    /// </summary>
    public class TcpInterface : ISerialInterface
    {
        private readonly string _host;
        private readonly int _port;
        private TcpClient _client;
        private NetworkStream _stream;

        public TcpInterface(string host, int port)
        {
            if (string.IsNullOrEmpty(host)) throw new ArgumentNullException(nameof(host));

            _host = host;
            _port = port;
        }

        /// <summary>
        /// Time the connection attempt may take.
        /// </summary>
        public int ConnectTimeoutMs { get; set; } = 5000;

        public string Name => _host + ":" + _port;

        public bool IsOpen { get; private set; }

        public async Task Open()
        {
            if (IsOpen)
            {
                return;
            }

            var client = new TcpClient { NoDelay = true };
            try
            {
                var connect = client.ConnectAsync(_host, _port);
                if (await Task.WhenAny(connect, Task.Delay(ConnectTimeoutMs)) != connect)
                {
                    throw new TimeoutException("No answer from " + Name);
                }

                await connect;
            }
            catch (Exception e)
            {
                client.Dispose();
                throw new ConnectorException("The connection to " + Name + " cannot be opened: " + e.Message, e);
            }

            _client = client;
            _stream = client.GetStream();
            IsOpen = true;
        }

        public Task Close()
        {
            IsOpen = false;
            _client?.Dispose();
            _client = null;
            _stream = null;
            return Task.CompletedTask;
        }

        public int Read(byte[] buffer)
        {
            var stream = _stream;
            if (stream == null)
            {
                return 0;
            }

            try
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    IsOpen = false;
                }

                return count;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                IsOpen = false;
                return 0;
            }
        }

        public async Task WriteAsync(byte[] buffer, object options = null)
        {
            var stream = _stream;
            if (stream == null)
            {
                throw new ConnectorException("The connection to " + Name + " is closed.");
            }

            try
            {
                await stream.WriteAsync(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {
                IsOpen = false;
                throw new ConnectorException("Writing to " + Name + " failed: " + e.Message, e);
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
