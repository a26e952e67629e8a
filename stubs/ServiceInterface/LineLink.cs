// Stand-in for the maker's ServiceInterface library: the link between host and instrument. The real library
// speaks its own protocol; this stand-in sends one JSON object per line over TCP, which both the host side
// (Device) and the simulated instrument (stubs/G5Instrument) use.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace ServiceInterface
{
    /// <summary>
    /// One TCP link carrying JSON objects, one per line.
    /// </summary>
    internal sealed class LineLink : IDisposable
    {
        private readonly TcpClient _client;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;
        private readonly object _writeLock = new object();

        public LineLink(TcpClient client)
        {
            _client = client;
            var stream = client.GetStream();
            var encoding = new UTF8Encoding(false);
            _reader = new StreamReader(stream, encoding);
            _writer = new StreamWriter(stream, encoding) { AutoFlush = true, NewLine = "\n" };
        }

        public void Send(JsonObject message)
        {
            lock (_writeLock)
            {
                _writer.WriteLine(message.ToJsonString());
            }
        }

        /// <summary>
        /// The next message, or null when the other side closed the link.
        /// </summary>
        public JsonObject Receive()
        {
            try
            {
                var line = _reader.ReadLine();
                return line == null ? null : JsonNode.Parse(line).AsObject();
            }
            catch (IOException)
            {
                return null;
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }

    /// <summary>
    /// Carries a property value with its type, so that the receiver gets back an int as an int, a date as a date.
    /// </summary>
    internal static class ValueCodec
    {
        public static JsonObject Encode(object value)
        {
            if (value == null)
                return new JsonObject { ["t"] = "null" };
            switch (value)
            {
                case int i: return new JsonObject { ["t"] = "int", ["v"] = i };
                case long l: return new JsonObject { ["t"] = "long", ["v"] = l };
                case double d: return new JsonObject { ["t"] = "double", ["v"] = d };
                case float f: return new JsonObject { ["t"] = "float", ["v"] = f };
                case bool b: return new JsonObject { ["t"] = "bool", ["v"] = b };
                case DateTime dt: return new JsonObject { ["t"] = "date", ["v"] = dt.ToString("o", CultureInfo.InvariantCulture) };
                case byte[] bytes: return new JsonObject { ["t"] = "bytes", ["v"] = Convert.ToBase64String(bytes) };
                case Enum e: return new JsonObject { ["t"] = "int", ["v"] = Convert.ToInt32(e, CultureInfo.InvariantCulture) };
                default: return new JsonObject { ["t"] = "string", ["v"] = Convert.ToString(value, CultureInfo.InvariantCulture) };
            }
        }

        public static object Decode(JsonNode node)
        {
            var json = node.AsObject();
            var v = json["v"];
            switch ((string)json["t"])
            {
                case "null": return null;
                case "int": return (int)v;
                case "long": return (long)v;
                case "double": return (double)v;
                case "float": return (float)v;
                case "bool": return (bool)v;
                case "date": return DateTime.Parse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "bytes": return Convert.FromBase64String((string)v);
                default: return (string)v;
            }
        }
    }
}
