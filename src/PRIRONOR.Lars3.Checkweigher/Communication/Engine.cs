/*
 * Talks to the device over a byte stream, normally a TCP connection, with one JSON object per line
 * ended by CR LF. ProcessCommandAsync writes a command and reads lines until the reply arrives,
 * queueing any event lines it meets on the way. TryReadEventMessageAsync hands out those queued
 * events first and otherwise reads the next line from the stream. Both methods hold the same
 * one-slot semaphore, so the stream, the leftover-byte buffer and the event queue serve one
 * operation at a time. After a failed command the TCP connection is rebuilt if it has dropped.
 */
using PRIRONOR.Lars3.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Communication
{
    internal class Engine : IDisposable
    {
        /// <summary>
        /// Size of the receive buffer. One line, including its CR LF, must fit in it or ReadMessage
        /// throws.
        /// </summary>
        private const int BufferSize = 2048;

        private Stream _stream;
        private readonly ILogger _logger = new Logger();
        /// <summary>
        /// Events that arrived while a command waited for its reply, drained in arrival order by
        /// TryReadEventMessageAsync.
        /// </summary>
        private readonly Queue<EventMessage> _eventMessages = new Queue<EventMessage>();
        /// <summary>
        /// Has one permit, so command and event reads never interleave on the stream or on
        /// _pending.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        private readonly string _host;
        private readonly int _port;
        private TcpClient _tcpClient;
        /// <summary>
        /// Bytes received after the last complete line. They carry into the next ReadMessage call,
        /// so data split across reads or packed into one read is not lost.
        /// </summary>
        private byte[] _pending = new byte[0];

        /// <summary>
        /// Wraps an existing stream, and no TCP client or host is kept for reconnecting.
        /// </summary>
        public Engine(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Connects synchronously, so a failed connection throws from the constructor.
        /// </summary>
        public Engine(string host, int port)
        {
            _host = host;
            _port = port;
            _tcpClient = new TcpClient();
            _tcpClient.Connect(host, port);
            _stream = _tcpClient.GetStream();
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _tcpClient?.Dispose();
            _semaphore?.Dispose();
        }

        public async Task<ResponseMessage> ProcessCommandAsync(CommandMessage commandMessage, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                var commandData = JsonConvert.SerializeObject(commandMessage); // produces JSON
                var buffer = Encoding.UTF8.GetBytes(commandData).ToList();
                // The CR LF terminator (13, 10) ends the message, matching the framing ReadMessage
                // expects back.
                buffer.Add(13);
                buffer.Add(10);
                _logger.Debug("TX: " + commandMessage.Command);

                await _stream.WriteAsync(buffer.ToArray(), 0, buffer.Count, cancellationToken);
                // A line carrying ResponseToCommand ends the loop and a line with Event is queued;
                // a line with neither is dropped. Each line is parsed once per shape, because both
                // shapes are plain JSON objects.
                while (true)
                {
                    var response = await ReadMessage(cancellationToken);

                    var responseMessage = JsonConvert.DeserializeObject<ResponseMessage>(response);
                    if (responseMessage.ResponseToCommand != null)
                    {
                        return responseMessage;
                    }

                    var eventMessage = JsonConvert.DeserializeObject<EventMessage>(response);
                    if (eventMessage.Event != null)
                    {
                        _eventMessages.Enqueue(eventMessage);
                    }
                }
            }
            catch (ObjectDisposedException mex) 
            {
                _logger.Error(mex.Message);
                await ConnectTcpClient();
                throw new TimeoutException();
            }
            catch (Exception ex)
            {
                // Any other failure, including TimeoutException from ReadMessage, triggers the
                // same reconnect attempt and is then rethrown unchanged.
                _logger.Error(ex.Message);
                await ConnectTcpClient();
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<EventMessage> TryReadEventMessageAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                // Events queued by ProcessCommandAsync are returned before anything new is read.
                if (_eventMessages.Count > 0)
                {
                    return _eventMessages.Dequeue();
                }

                // Returns null instead of blocking when a NetworkStream has no data and no complete
                // line is held. Other stream types always read.
                if (_stream is NetworkStream stream && !stream.DataAvailable && FindLineEnd(_pending, _pending.Length) < 0)
                {
                    return null;
                }

                // A line read here is parsed only as an event.
                return JsonConvert.DeserializeObject<EventMessage>(await ReadMessage(cancellationToken));
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns the next CR LF terminated line as UTF-8 text, without the terminator. It starts
        /// from the leftover bytes in _pending and reads more until a terminator appears, giving up
        /// after 10 seconds or when the caller cancels.
        /// </summary>
        private async Task<string> ReadMessage(CancellationToken cancellationToken)
        {
            var buffer = new byte[BufferSize];
            int index = _pending.Length;
            Array.Copy(_pending, buffer, index);
            _pending = new byte[0];

            // The 10000 ms timer and the caller's token are linked, so either one stops the read.
            var localCts = new System.Threading.CancellationTokenSource(10000);
            var combinedCts = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, localCts.Token);
            var combinedToken = combinedCts.Token;

            // Cancellation closes the stream, which makes a pending ReadAsync fail with
            // ObjectDisposedException; that failure is reported below as TimeoutException.
            using (combinedToken.Register(() =>
            {
                _stream.Close();
            }))
            {
                while (!combinedCts.Token.IsCancellationRequested)
                {
                    // A message is complete once the received bytes contain CR LF. The
                    // terminator is stripped from the returned text and later bytes are kept.
                    var lineEnd = FindLineEnd(buffer, index);
                    if (lineEnd >= 0)
                    {
                        // With buffer bytes 'A','B',CR,LF,'C' and index 5, lineEnd is 2. _pending
                        // becomes the single byte 'C' and the message is "AB".
                        _pending = buffer.Skip(lineEnd + 2).Take(index - lineEnd - 2).ToArray();
                        var message = Encoding.UTF8.GetString(buffer, 0, lineEnd);
                        _logger.Debug("RX " + message);
                        return message;
                    }

                    // An index of 2047 or more with no terminator means the line cannot fit, so
                    // reading stops with an error.
                    if (index >= buffer.Length - 1)
                    {
                        throw new InvalidOperationException("RX buffer full");
                    }

                    int bytesRead;
                    try
                    {
                        bytesRead = await _stream.ReadAsync(
                                                    buffer,
                                                    index,
                                                    buffer.Length - index,
                                                    combinedCts.Token);

                        // A zero-byte read means the remote side closed the connection.
                        if (bytesRead == 0)
                        {
                            throw new IOException("Connection closed by peer");
                        }

                        index += bytesRead;
                    }
                    catch (ObjectDisposedException mex)
                    {
                        _logger.Info("_stream.ReadAsync e:" + buffer.Length + " " + index);
                        _logger.Error(mex.Message);
                        throw new TimeoutException();
                    }
                }
            }

            // Reached only when cancellation is seen between reads without an exception.
            return null;
        }

        /// <summary>
        /// Returns the index of the CR in the first CR LF pair among the first count bytes, or -1
        /// if there is none. Fewer than two bytes always give -1.
        /// </summary>
        private static int FindLineEnd(byte[] buffer, int count)
        {
            for (int i = 1; i < count; i++)
            {
                if (buffer[i - 1] == 13 && buffer[i] == 10)
                {
                    return i - 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Rebuilds the TCP connection only when the client reports it is not connected. Leftover
        /// bytes are dropped because they belong to the old connection, while queued events are
        /// kept.
        /// </summary>
        private async Task ConnectTcpClient()
        {
            if (!_tcpClient.Connected)
            {
                _pending = new byte[0];
                _stream?.Dispose();
                _tcpClient?.Dispose();
                _tcpClient = new TcpClient();
                await _tcpClient.ConnectAsync(_host, _port);
                _stream = _tcpClient.GetStream();
            }
        }
    }

    /// <summary>
    /// Shape of an unsolicited device line: an event name and its string data.
    /// </summary>
    public class EventMessage
    {
        public string Event { get; set; }

        public Dictionary<string, string> EventData { get; set; }
    }

    /// <summary>
    /// Shape of a command reply. A non-null ResponseToCommand is what marks a line as a reply.
    /// </summary>
    public class ResponseMessage
    {
        public string ResponseToCommand { get; set; }

        public Dictionary<string, string> ResponseData { get; set; }
    }
}
