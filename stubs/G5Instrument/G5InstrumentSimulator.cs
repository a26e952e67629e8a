// Stand-in for a G5 instrument (Cellula, NineFocus, Aquarius, Osmanthus, ...) on its service link: it dials into
// the server that ServiceInterface.Device opens (loopback, see ServiceInterfaceSettings) and answers the calls the
// program sends, from its own identification, properties, file systems and sessions. Methods run as tasks whose
// result files MethodRunner computes from the method text and comment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ServiceInterface;

namespace G5Instrument
{
    /// <summary>
    /// A simulated G5 instrument.
    /// </summary>
    public class G5InstrumentSimulator : IDisposable
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly Dictionary<DeviceFileSystem, Dictionary<string, byte[]>> _files =
            new Dictionary<DeviceFileSystem, Dictionary<string, byte[]>>();
        private readonly Dictionary<string, SimulatedMethod> _methods = new Dictionary<string, SimulatedMethod>();
        private CancellationTokenSource _stop;
        private LineLink _link;
        private byte[] _sessionToken;
        private int _methodCounter;

        public G5InstrumentSimulator(InstrumentInfo info)
        {
            Info = info ?? throw new ArgumentNullException(nameof(info));
        }

        /// <summary>What the instrument reports as its identification.</summary>
        public InstrumentInfo Info { get; }

        /// <summary>The file system that methods write their results to.</summary>
        public DeviceFileSystem ResultFileSystem { get; set; } = DeviceFileSystem.Temp;

        /// <summary>
        /// Computes a method's result files (name and content) from its text and comment; an exception fails the
        /// method. Without one, the method writes a single XML file describing what it ran.
        /// </summary>
        public Func<string, string, IDictionary<string, byte[]>> MethodRunner { get; set; }

        /// <summary>
        /// Whether a method reports Preparing before Running; a family whose program knows only Running and the end
        /// states turns it off.
        /// </summary>
        public bool ReportsPreparing { get; set; } = true;

        /// <summary>How long a method runs before it computes its results; it can be cancelled meanwhile.</summary>
        public TimeSpan MethodDuration { get; set; } = TimeSpan.FromMilliseconds(100);

        /// <summary>How long a method prepares before it runs; it can be cancelled meanwhile.</summary>
        public TimeSpan PreparationDuration { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// The state a method reports once its results are written: Finished, or the state an instrument family
        /// reports instead (a Cellula goes back to Preparing, readying itself for the next run).
        /// </summary>
        public MethodState ResultState { get; set; } = MethodState.Finished;

        /// <summary>How long the instrument is away after a software update before it dials in again.</summary>
        public TimeSpan RestartDelay { get; set; } = TimeSpan.FromMilliseconds(200);

        /// <summary>True while the instrument is on the link.</summary>
        public bool IsConnected
        {
            get { lock (_sync) return _link != null; }
        }

        /// <summary>True while a session is open.</summary>
        public bool HasSession
        {
            get { lock (_sync) return _sessionToken != null; }
        }

        /// <summary>The user in service mode, or null outside service mode.</summary>
        public string ServiceUser { get; private set; }

        /// <summary>Defines or changes a property the instrument holds.</summary>
        public void SetProperty(string path, object value)
        {
            lock (_sync)
                _properties[path] = value;
        }

        /// <summary>The value of a property the instrument holds.</summary>
        public object GetProperty(string path)
        {
            lock (_sync)
                return _properties[path];
        }

        /// <summary>The paths of the properties the instrument holds, in ordinal order.</summary>
        public IList<string> PropertyPaths
        {
            get
            {
                lock (_sync)
                    return _properties.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
            }
        }

        /// <summary>Puts a file onto one of the instrument's file systems.</summary>
        public void PutFile(DeviceFileSystem fileSystem, string name, byte[] data)
        {
            lock (_sync)
                FileSystem(fileSystem)[name] = data;
        }

        /// <summary>A file on one of the instrument's file systems, or null.</summary>
        public byte[] GetFile(DeviceFileSystem fileSystem, string name)
        {
            lock (_sync)
            {
                byte[] data;
                return FileSystem(fileSystem).TryGetValue(name, out data) ? data : null;
            }
        }

        /// <summary>
        /// Starts dialing the tool's server on this machine at the given port, again and again until connected,
        /// and again whenever the link drops, until <see cref="Stop"/>.
        /// </summary>
        public void Start(int port)
        {
            lock (_sync)
            {
                if (_stop != null)
                    return;
                _stop = new CancellationTokenSource();
            }
            var stop = _stop.Token;
            var dialer = new Thread(() => DialLoop(port, stop)) { IsBackground = true, Name = "G5 instrument" };
            dialer.Start();
        }

        /// <summary>Stops dialing and leaves the link.</summary>
        public void Stop()
        {
            CancellationTokenSource stop;
            lock (_sync)
            {
                stop = _stop;
                _stop = null;
            }
            stop?.Cancel();
            DropLink();
        }

        /// <summary>Breaks the link as a pulled cable would; the instrument dials in again while started.</summary>
        public void DropLink()
        {
            LineLink link;
            lock (_sync)
                link = _link;
            link?.Dispose();
        }

        public void Dispose()
        {
            Stop();
        }

        private void DialLoop(int port, CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client = null;
                try
                {
                    client = new TcpClient();
                    client.Connect(ServiceInterfaceSettings.ListenAddress, port);
                }
                catch (SocketException)
                {
                    client?.Dispose();
                    stop.WaitHandle.WaitOne(100);
                    continue;
                }

                var link = new LineLink(client);
                lock (_sync)
                    _link = link;
                Serve(link);
                lock (_sync)
                {
                    _link = null;
                    // A session does not outlive the link.
                    _sessionToken = null;
                    ServiceUser = null;
                }
                link.Dispose();
                stop.WaitHandle.WaitOne(100);
            }
        }

        private void Serve(LineLink link)
        {
            JsonObject request;
            while ((request = link.Receive()) != null)
            {
                var response = new JsonObject { ["Id"] = (long)request["Id"] };
                Action afterAnswer = null;
                try
                {
                    response["Result"] = Handle((string)request["Command"], request["Arguments"].AsObject(), ref afterAnswer);
                    response["Ok"] = true;
                }
                catch (Exception e)
                {
                    response["Ok"] = false;
                    response["Error"] = e.Message;
                }
                try
                {
                    link.Send(response);
                }
                catch (IOException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                afterAnswer?.Invoke();
            }
        }

        private JsonNode Handle(string command, JsonObject arguments, ref Action afterAnswer)
        {
            switch (command)
            {
                case "GetInstrumentInfo":
                    lock (_sync)
                        return Info.ToJson();

                case "OpenSession":
                    lock (_sync)
                    {
                        _sessionToken = RandomNumberGenerator.GetBytes(16);
                        return Convert.ToBase64String(_sessionToken);
                    }

                case "CloseSession":
                    lock (_sync)
                    {
                        RequireSession();
                        var token = (string)arguments["Token"];
                        if (token != Convert.ToBase64String(_sessionToken))
                            throw new InvalidOperationException("The session token does not match the open session.");
                        _sessionToken = null;
                        ServiceUser = null;
                        return null;
                    }

                case "EnterService":
                    lock (_sync)
                    {
                        RequireSession();
                        var user = (string)arguments["User"];
                        if (string.IsNullOrEmpty(user))
                            throw new InvalidOperationException("Service mode needs a user name.");
                        ServiceUser = user;
                        return null;
                    }

                case "LeaveService":
                    lock (_sync)
                    {
                        ServiceUser = null;
                        return null;
                    }

                case "GetListOfProperties":
                    lock (_sync)
                    {
                        RequireSession();
                        return new JsonArray(_properties.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => (JsonNode)k).ToArray());
                    }

                case "GetProperty":
                    lock (_sync)
                    {
                        RequireSession();
                        return ValueCodec.Encode(_properties[KnownProperty((string)arguments["Path"])]);
                    }

                case "SetProperty":
                    lock (_sync)
                    {
                        RequireSession();
                        _properties[KnownProperty((string)arguments["Path"])] = ValueCodec.Decode(arguments["Value"]);
                        return null;
                    }

                case "GetListOfFiles":
                    lock (_sync)
                    {
                        RequireSession();
                        var names = FileSystem(ParseFileSystem(arguments)).Keys.OrderBy(k => k, StringComparer.Ordinal);
                        return new JsonArray(names.Select(n => (JsonNode)n).ToArray());
                    }

                case "PushFile":
                    lock (_sync)
                    {
                        RequireSession();
                        FileSystem(ParseFileSystem(arguments))[(string)arguments["Name"]] = Convert.FromBase64String((string)arguments["Data"]);
                        return null;
                    }

                case "PullFile":
                    lock (_sync)
                    {
                        RequireSession();
                        return Convert.ToBase64String(FileSystem(ParseFileSystem(arguments))[KnownFile(arguments)]);
                    }

                case "DeleteFile":
                    lock (_sync)
                    {
                        RequireSession();
                        FileSystem(ParseFileSystem(arguments)).Remove(KnownFile(arguments));
                        return null;
                    }

                case "ExecuteMethod":
                    return StartMethod((string)arguments["Method"], (string)arguments["Comment"]);

                case "GetMethodStatus":
                    lock (_sync)
                    {
                        var method = KnownMethod(arguments);
                        return new JsonObject
                        {
                            ["State"] = (int)method.State,
                            ["Error"] = (int)method.Error,
                            ["Results"] = new JsonArray(method.Results.Select(r => (JsonNode)r).ToArray())
                        };
                    }

                case "CancelMethod":
                    lock (_sync)
                    {
                        KnownMethod(arguments).Cancel.Cancel();
                        return null;
                    }

                case "CleanupMethod":
                    lock (_sync)
                    {
                        var method = KnownMethod(arguments);
                        method.Cancel.Cancel();
                        foreach (var result in method.Results)
                            FileSystem(ResultFileSystem).Remove(result);
                        _methods.Remove(method.Id);
                        return null;
                    }

                case "StartSoftwareUpdate":
                    lock (_sync)
                    {
                        RequireSession();
                        var name = (string)arguments["Name"];
                        FileSystem(DeviceFileSystem.Application)[name] = Convert.FromBase64String((string)arguments["Data"]);
                        // The package name carries the new version, e.g. "Cellula_2.3.1.bin" gives 2.3.1.
                        var version = Regex.Match(name, @"\d+(\.\d+)+");
                        if (version.Success && Info.Modules.Count > 0)
                            Info.Modules[0].SoftwareVersion = version.Value;
                    }
                    // The instrument restarts into the new software: it leaves the link and dials in again.
                    afterAnswer = () =>
                    {
                        Thread.Sleep(RestartDelay);
                        DropLink();
                    };
                    return null;

                default:
                    throw new NotSupportedException("Unknown command " + command + ".");
            }
        }

        private JsonNode StartMethod(string text, string comment)
        {
            SimulatedMethod method;
            lock (_sync)
            {
                RequireSession();
                if (_methods.Values.Any(m => !m.Ended))
                    throw new InvalidOperationException("A method is already running.");
                if (string.IsNullOrWhiteSpace(text))
                    throw new InvalidOperationException("The method is empty.");
                method = new SimulatedMethod("M" + (++_methodCounter), text, comment);
                _methods[method.Id] = method;
            }
            Task.Run(() => RunMethod(method));
            return method.Id;
        }

        private async Task RunMethod(SimulatedMethod method)
        {
            if (ReportsPreparing)
                SetState(method, MethodState.Preparing);
            try
            {
                await Task.Delay(PreparationDuration, method.Cancel.Token);
                SetState(method, MethodState.Running);
                await Task.Delay(MethodDuration, method.Cancel.Token);
                var runner = MethodRunner ?? DescribeMethod;
                var results = runner(method.Text, method.Comment ?? string.Empty);
                method.Cancel.Token.ThrowIfCancellationRequested();
                lock (_sync)
                {
                    foreach (var result in results)
                    {
                        FileSystem(ResultFileSystem)[result.Key] = result.Value;
                        method.Results.Add(result.Key);
                    }
                    method.Error = MethodError.None;
                    method.Ended = true;
                }
                SetState(method, ResultState);
            }
            catch (OperationCanceledException)
            {
                lock (_sync)
                {
                    method.Error = MethodError.Cancelled;
                    method.Ended = true;
                }
                SetState(method, MethodState.CANCELLED);
            }
            catch (Exception)
            {
                lock (_sync)
                {
                    method.Error = MethodError.Failed;
                    method.Ended = true;
                }
                SetState(method, MethodState.FAILED);
            }
        }

        /// <summary>
        /// The result without a device-specific runner: one XML file that names the method, its comment and size.
        /// </summary>
        private static IDictionary<string, byte[]> DescribeMethod(string text, string comment)
        {
            var firstLine = text.Split('\n')[0].Trim();
            var name = new string(Path.GetFileNameWithoutExtension(firstLine).Where(char.IsLetterOrDigit).ToArray());
            if (name.Length == 0)
                name = "Method";
            var xml = new XElement("MethodResult",
                new XElement("Method", firstLine),
                new XElement("Comment", comment),
                new XElement("Lines", text.Split('\n').Length),
                new XElement("Characters", text.Length));
            return new Dictionary<string, byte[]> { { name + ".xml", Encoding.UTF8.GetBytes(xml.ToString()) } };
        }

        private void SetState(SimulatedMethod method, MethodState state)
        {
            LineLink link;
            lock (_sync)
            {
                method.State = state;
                link = _link;
            }
            try
            {
                link?.Send(new JsonObject { ["Event"] = "MethodState", ["Id"] = method.Id, ["State"] = (int)state });
            }
            catch (IOException)
            {
                // The host is gone; it reads the state when it asks.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void RequireSession()
        {
            if (_sessionToken == null)
                throw new InvalidOperationException("No session is open.");
        }

        private string KnownProperty(string path)
        {
            if (path == null || !_properties.ContainsKey(path))
                throw new KeyNotFoundException("Unknown property " + path + ".");
            return path;
        }

        private string KnownFile(JsonObject arguments)
        {
            var name = (string)arguments["Name"];
            if (name == null || !FileSystem(ParseFileSystem(arguments)).ContainsKey(name))
                throw new FileNotFoundException("No file " + name + " on " + (string)arguments["FileSystem"] + ".");
            return name;
        }

        private SimulatedMethod KnownMethod(JsonObject arguments)
        {
            SimulatedMethod method;
            if (!_methods.TryGetValue((string)arguments["Id"], out method))
                throw new KeyNotFoundException("Unknown method " + (string)arguments["Id"] + ".");
            return method;
        }

        private static DeviceFileSystem ParseFileSystem(JsonObject arguments)
        {
            return (DeviceFileSystem)Enum.Parse(typeof(DeviceFileSystem), (string)arguments["FileSystem"]);
        }

        private Dictionary<string, byte[]> FileSystem(DeviceFileSystem fileSystem)
        {
            Dictionary<string, byte[]> files;
            if (!_files.TryGetValue(fileSystem, out files))
            {
                files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
                _files[fileSystem] = files;
            }
            return files;
        }

        private sealed class SimulatedMethod
        {
            public SimulatedMethod(string id, string text, string comment)
            {
                Id = id;
                Text = text;
                Comment = comment;
            }

            public string Id { get; }

            public string Text { get; }

            public string Comment { get; }

            public MethodState State { get; set; } = MethodState.Idle;

            public MethodError Error { get; set; } = MethodError.None;

            /// <summary>True once the method finished, failed or was cancelled.</summary>
            public bool Ended { get; set; }

            public List<string> Results { get; } = new List<string>();

            public CancellationTokenSource Cancel { get; } = new CancellationTokenSource();
        }
    }
}
