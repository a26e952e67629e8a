// Stand-in for the maker's ServiceInterface library (IDevice/Device: the host side of the service link to a G5
// instrument), written from this program's calls; not the library.
// Connect opens a server that the instrument dials into (on the address ServiceInterfaceSettings gives, loopback
// by default); every call is a request the instrument answers on that link, so answers come from the instrument
// (a real one, or stubs/G5Instrument's simulated one), never from here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using ServiceInterface.Proto;

namespace ServiceInterface
{
    /// <summary>
    /// The service link to one instrument.
    /// </summary>
    public interface IDevice : INotifyPropertyChanged
    {
        /// <summary>True while the server for the instrument is open.</summary>
        bool IsEnabled { get; }

        /// <summary>True while an instrument is on the link.</summary>
        bool IsConnected { get; }

        /// <summary>The token of the open session, or null when none is open.</summary>
        byte[] SessionToken { get; }

        /// <summary>Opens the server at an address "prpc:host:port" for the instrument to dial into.</summary>
        void Connect(string address, ProtocolConfiguration configuration);

        /// <summary>Drops the instrument and closes the server.</summary>
        void Disconnect();

        IInstrumentInfo GetInstrumentInfo();

        void OpenSession();

        void CloseSession();

        void EnterService(string userName);

        void LeaveService();

        void StartSoftwareUpdate(string fileName);

        IMethod ExecuteMethod(string method, string comment);

        IEnumerable<string> GetListOfProperties();

        object GetProperty(string path);

        void SetProperty(string path, object value);

        IEnumerable<string> GetListOfFiles(DeviceFileSystem fileSystem);

        void PushFile(DeviceFileSystem fileSystem, string fileName, string localPath);

        void PullFile(DeviceFileSystem fileSystem, string fileName, string localPath);

        void DeleteFile(DeviceFileSystem fileSystem, string fileName);
    }

    /// <summary>
    /// The host side of the service link.
    /// </summary>
    public class Device : IDevice
    {
        /// <summary>The message of every failure the instrument reports; its reason is the inner exception.</summary>
        public const string OperationFailedMessage = "The operation failed on the device";

        private readonly object _sync = new object();
        private readonly ConcurrentDictionary<long, TaskCompletionSource<JsonObject>> _pending =
            new ConcurrentDictionary<long, TaskCompletionSource<JsonObject>>();
        private readonly ConcurrentDictionary<string, Method> _methods = new ConcurrentDictionary<string, Method>();
        private TcpListener _listener;
        private LineLink _link;
        private ProtocolConfiguration _configuration = new ProtocolConfiguration();
        private long _nextId;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnabled
        {
            get { lock (_sync) return _listener != null; }
        }

        public bool IsConnected
        {
            get { lock (_sync) return _link != null; }
        }

        public byte[] SessionToken { get; private set; }

        /// <summary>The port the server listens on while it is open.</summary>
        public int LocalPort { get; private set; }

        public void Connect(string address, ProtocolConfiguration configuration)
        {
            var port = ParsePort(address);
            if (IsEnabled)
                Disconnect();

            var listener = new TcpListener(ServiceInterfaceSettings.ListenAddress, ServiceInterfaceSettings.PortOverride ?? port);
            listener.Start();
            lock (_sync)
            {
                _configuration = configuration ?? new ProtocolConfiguration();
                _listener = listener;
                LocalPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            }
            OnPropertyChanged(nameof(IsEnabled));
            Task.Run(() => AcceptLoop(listener));
        }

        public void Disconnect()
        {
            TcpListener listener;
            LineLink link;
            lock (_sync)
            {
                listener = _listener;
                link = _link;
                _listener = null;
            }
            listener?.Stop();
            if (link != null)
            {
                link.Dispose();
                Detach(link);
            }
            if (listener != null)
                OnPropertyChanged(nameof(IsEnabled));
        }

        public IInstrumentInfo GetInstrumentInfo()
        {
            return InstrumentInfo.FromJson(Call("GetInstrumentInfo", new JsonObject(), false).AsObject());
        }

        public void OpenSession()
        {
            SessionToken = Convert.FromBase64String((string)Call("OpenSession", new JsonObject(), false));
        }

        public void CloseSession()
        {
            var token = SessionToken;
            Call("CloseSession", new JsonObject { ["Token"] = token == null ? null : Convert.ToBase64String(token) }, false);
            SessionToken = null;
        }

        public void EnterService(string userName)
        {
            Call("EnterService", new JsonObject { ["User"] = userName }, false);
        }

        public void LeaveService()
        {
            Call("LeaveService", new JsonObject(), false);
        }

        public void StartSoftwareUpdate(string fileName)
        {
            var data = File.ReadAllBytes(fileName);
            Call("StartSoftwareUpdate", new JsonObject { ["Name"] = Path.GetFileName(fileName), ["Data"] = Convert.ToBase64String(data) }, true);
        }

        public IMethod ExecuteMethod(string method, string comment)
        {
            var id = (string)Call("ExecuteMethod", new JsonObject { ["Method"] = method, ["Comment"] = comment }, true);
            return _methods.GetOrAdd(id, i => new Method(this, i));
        }

        public IEnumerable<string> GetListOfProperties()
        {
            return Call("GetListOfProperties", new JsonObject(), false).AsArray().Select(p => (string)p).ToList();
        }

        public object GetProperty(string path)
        {
            return ValueCodec.Decode(Call("GetProperty", new JsonObject { ["Path"] = path }, false));
        }

        public void SetProperty(string path, object value)
        {
            Call("SetProperty", new JsonObject { ["Path"] = path, ["Value"] = ValueCodec.Encode(value) }, false);
        }

        public IEnumerable<string> GetListOfFiles(DeviceFileSystem fileSystem)
        {
            return Call("GetListOfFiles", new JsonObject { ["FileSystem"] = fileSystem.ToString() }, true)
                .AsArray().Select(f => (string)f).ToList();
        }

        public void PushFile(DeviceFileSystem fileSystem, string fileName, string localPath)
        {
            var data = File.ReadAllBytes(localPath);
            Call("PushFile", new JsonObject
            {
                ["FileSystem"] = fileSystem.ToString(),
                ["Name"] = fileName,
                ["Data"] = Convert.ToBase64String(data)
            }, true);
        }

        public void PullFile(DeviceFileSystem fileSystem, string fileName, string localPath)
        {
            var data = (string)Call("PullFile", new JsonObject { ["FileSystem"] = fileSystem.ToString(), ["Name"] = fileName }, true);
            File.WriteAllBytes(localPath, Convert.FromBase64String(data));
        }

        public void DeleteFile(DeviceFileSystem fileSystem, string fileName)
        {
            Call("DeleteFile", new JsonObject { ["FileSystem"] = fileSystem.ToString(), ["Name"] = fileName }, true);
        }

        /// <summary>
        /// Sends one request and waits, as long as the protocol configuration allows, for the instrument's answer.
        /// </summary>
        internal JsonNode Call(string command, JsonObject arguments, bool longCall)
        {
            LineLink link;
            int timeout;
            lock (_sync)
            {
                link = _link;
                timeout = longCall ? _configuration.ReadTimeOut_LongCall : _configuration.ReadTimeOut_ShortCall;
            }
            if (link == null)
                throw new InvalidOperationException("No instrument is connected.");

            var id = Interlocked.Increment(ref _nextId);
            var answer = new TaskCompletionSource<JsonObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[id] = answer;
            try
            {
                link.Send(new JsonObject { ["Id"] = id, ["Command"] = command, ["Arguments"] = arguments });
                if (!answer.Task.Wait(timeout))
                    throw new TimeoutException(string.Format(CultureInfo.InvariantCulture, "The instrument did not answer {0} within {1} ms.", command, timeout));
            }
            catch (AggregateException e)
            {
                throw e.InnerException ?? e;
            }
            catch (IOException e)
            {
                throw new IOException("The link to the instrument broke during " + command + ".", e);
            }
            finally
            {
                TaskCompletionSource<JsonObject> removed;
                _pending.TryRemove(id, out removed);
            }

            var response = answer.Task.Result;
            if (!(bool)response["Ok"])
                throw new InvalidOperationException(OperationFailedMessage, new Exception((string)response["Error"]));
            return response["Result"];
        }

        private static int ParsePort(string address)
        {
            // "prpc:host:port"
            var parts = (address ?? string.Empty).Split(':');
            int port;
            if (parts.Length < 3 || parts[0] != "prpc" || !int.TryParse(parts[parts.Length - 1], NumberStyles.None, CultureInfo.InvariantCulture, out port))
                throw new ArgumentException("The address must read prpc:host:port.", nameof(address));
            return port;
        }

        private async Task AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                LineLink link = null;
                lock (_sync)
                {
                    // One instrument at a time; a second one is turned away.
                    if (_listener == listener && _link == null)
                    {
                        link = new LineLink(client);
                        _link = link;
                    }
                }
                if (link == null)
                {
                    client.Dispose();
                    continue;
                }
                OnPropertyChanged(nameof(IsConnected));
                var readLoop = new Thread(() => ReadLoop(link)) { IsBackground = true, Name = "ServiceInterface link" };
                readLoop.Start();
            }
        }

        private void ReadLoop(LineLink link)
        {
            JsonObject message;
            while ((message = link.Receive()) != null)
            {
                if (message["Event"] != null)
                {
                    Dispatch(message);
                    continue;
                }
                TaskCompletionSource<JsonObject> answer;
                if (_pending.TryGetValue((long)message["Id"], out answer))
                    answer.TrySetResult(message);
            }
            link.Dispose();
            Detach(link);
        }

        private void Dispatch(JsonObject message)
        {
            if ((string)message["Event"] != "MethodState")
                return;
            var method = _methods.GetOrAdd((string)message["Id"], i => new Method(this, i));
            var state = (MethodState)(int)message["State"];
            // Handlers may call back into the instrument, so they do not run on the reading thread.
            Task.Run(() => method.OnStateChanged(state));
        }

        private void Detach(LineLink link)
        {
            lock (_sync)
            {
                if (_link != link)
                    return;
                _link = null;
            }
            SessionToken = null;
            foreach (var answer in _pending.Values)
                answer.TrySetException(new IOException("The instrument closed the link."));
            OnPropertyChanged(nameof(IsConnected));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
