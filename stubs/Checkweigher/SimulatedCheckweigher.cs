// Stand-in for the checkweigher that parts 005 and 011 service, run as a local demo installation:
// it answers the JSON commands of the program's CheckweigherConnection (LOGIN, LOGOUT, PREPARE,
// FINALIZE, MIRACALORDER, MIRACALORDERFAKE, MIRACALPATH, MIRACALRESULT, MIRACALRESULTCONFIRM,
// MIRACALDISCARD, PING) from its own simulated state, and writes the files they announce (device
// info, as-found and as-left copies of its data, calibration orders and results, database backups)
// into its file area, which the program reads through its demo file store. A registered
// calibration order is run at once: each lane weighs the order's test weight with its load cell's
// sensitivity error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml;

namespace CheckweigherSimulation
{
    /// <summary>
    /// A simulated checkweigher. Tests read what it was asked (<see cref="ReceivedCommands"/>), its
    /// orders and results; <see cref="CheckweigherServer"/> makes its command interface reachable over
    /// TCP.
    /// </summary>
    public class SimulatedCheckweigher
    {
        public const string LarsDirectory = "LarsIII";
        public const string OrdersDirectory = "orders";
        public const string BackupDirectory = "DBbackup";
        public const string DataDirectory = "Data";

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly object _sync = new object();
        private readonly List<string> _receivedCommands = new List<string>();
        private readonly Dictionary<string, string> _results = new Dictionary<string, string>();
        private readonly DateTime _startedAt = DateTime.Now;
        private string _activeOrderId;
        private string _token;

        public SimulatedCheckweigher(SimulatedCheckweigherSettings settings = null)
        {
            Settings = settings ?? new SimulatedCheckweigherSettings();
            Directory.CreateDirectory(Path.Combine(Settings.FileRoot, LarsDirectory, OrdersDirectory));
            Directory.CreateDirectory(Path.Combine(Settings.FileRoot, BackupDirectory));
            WriteData(Path.Combine(Settings.FileRoot, DataDirectory));
            CreateDatabaseBackup(_startedAt.AddHours(-1));
        }

        public SimulatedCheckweigherSettings Settings { get; }

        /// <summary>
        /// Every command name received, in order.
        /// </summary>
        public IReadOnlyList<string> ReceivedCommands
        {
            get { lock (_sync) return _receivedCommands.ToList(); }
        }

        /// <summary>
        /// The user logged in, or null.
        /// </summary>
        public string LoggedInUser { get; private set; }

        /// <summary>
        /// The access level of the user logged in ("Service1" to "Service3"), or null.
        /// </summary>
        public string AccessLevel { get; private set; }

        /// <summary>
        /// The id of the calibration order registered and not yet confirmed or discarded, or null.
        /// </summary>
        public string ActiveOrderId
        {
            get { lock (_sync) return _activeOrderId; }
        }

        /// <summary>
        /// The result files not yet confirmed, by order id.
        /// </summary>
        public IReadOnlyDictionary<string, string> Results
        {
            get { lock (_sync) return new Dictionary<string, string>(_results); }
        }

        /// <summary>
        /// Full path of a file or folder of the file area.
        /// </summary>
        public string FullPath(string relativePath)
        {
            return Path.Combine(Settings.FileRoot, relativePath);
        }

        /// <summary>
        /// Writes a database backup of the current data into a new folder under DBbackup named by its
        /// time, as the checkweigher does on its own, and returns the folder.
        /// </summary>
        public string CreateDatabaseBackup(DateTime time)
        {
            lock (_sync)
            {
                var folder = Path.Combine(Settings.FileRoot, BackupDirectory, time.ToString("yyyy-MM-dd_HH-mm-ss", Invariant));
                WriteData(folder);
                Directory.SetLastWriteTime(folder, time);
                return folder;
            }
        }

        /// <summary>
        /// Handles one command line (JSON) and returns the reply line (JSON).
        /// </summary>
        public string Handle(string line)
        {
            lock (_sync)
            {
                string command = null;
                var args = new Dictionary<string, string>();
                try
                {
                    using (var document = JsonDocument.Parse(line))
                    {
                        var root = document.RootElement;
                        command = root.GetProperty("Command").GetString();
                        if (root.TryGetProperty("Args", out var argsElement) && argsElement.ValueKind == JsonValueKind.Object)
                        {
                            foreach (var arg in argsElement.EnumerateObject())
                            {
                                args[arg.Name] = arg.Value.ValueKind == JsonValueKind.Null ? null : arg.Value.ToString();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return Reply(command ?? "", new Dictionary<string, string> { { "error", "malformed command" } });
                }

                _receivedCommands.Add(command);
                return Reply(command, Execute(command, args));
            }
        }

        private Dictionary<string, string> Execute(string command, Dictionary<string, string> args)
        {
            switch (command)
            {
                case "LOGIN":
                    return Login(Arg(args, "name"), Arg(args, "challengeCode"), Arg(args, "responseCode"));
                case "LOGOUT":
                    LoggedInUser = null;
                    AccessLevel = null;
                    _token = null;
                    return Data("logoutResult", "OK");
                case "PREPARE":
                    return Prepare(args);
                case "FINALIZE":
                    return Arg(args, "asLeft") == "yes" ? Data("asLeftFolder", CopyData("AsLeft")) : Data("status", "OK");
                case "MIRACALORDER":
                    return RegisterOrder(Arg(args, "orderPath"));
                case "MIRACALORDERFAKE":
                    return Data("orderPath", WriteTestOrder(Arg(args, "orderId") ?? Arg(args, "fakeId") ?? "0"));
                case "MIRACALPATH":
                    return new Dictionary<string, string>
                    {
                        { "orderPath", Path.Combine(LarsDirectory, OrdersDirectory) },
                        { "orderFullPath", FullPath(Path.Combine(LarsDirectory, OrdersDirectory)) }
                    };
                case "MIRACALRESULT":
                    return ResultOf(Arg(args, "order"));
                case "MIRACALRESULTCONFIRM":
                    return ConfirmResult(Arg(args, "resultPath"));
                case "MIRACALDISCARD":
                    return DiscardOrder();
                case "PING":
                    return new Dictionary<string, string>
                    {
                        { "Send", Arg(args, "Send") },
                        { "Answer", DateTime.Now.ToString("o", Invariant) }
                    };
                default:
                    return Data("error", "unknown command");
            }
        }

        /// <summary>
        /// Accepts the login when the response code is the one the service login code of one of the
        /// access levels gives for this serial number and challenge.
        /// </summary>
        private Dictionary<string, string> Login(string name, string challengeCode, string responseCode)
        {
            if (Settings.ServiceSecret != null && !string.IsNullOrEmpty(challengeCode) && !string.IsNullOrEmpty(responseCode))
            {
                foreach (var level in new[] { "Service1", "Service2", "Service3" })
                {
                    if (string.Equals(ResponseCode(challengeCode, level), responseCode, StringComparison.OrdinalIgnoreCase))
                    {
                        LoggedInUser = name;
                        AccessLevel = level;
                        _token = Guid.NewGuid().ToString("N");
                        return new Dictionary<string, string> { { "loginResult", "OK" }, { "token", _token }, { "accessLevel", level } };
                    }
                }
            }

            return Data("loginResult", "NOK");
        }

        private string ResponseCode(string challengeCode, string level)
        {
            var bytes = Encoding.UTF8.GetBytes(Settings.SerialNumber + challengeCode + Settings.ServiceSecret + "@" + level);
            using (var md5 = MD5.Create())
            {
                var hash = string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("X2")));
                return hash.Substring(0, Math.Min(challengeCode.Length, hash.Length));
            }
        }

        private Dictionary<string, string> Prepare(Dictionary<string, string> args)
        {
            var reply = new Dictionary<string, string> { { "status", "OK" } };
            if (Arg(args, "deviceInfo") == "yes")
            {
                var file = Path.Combine(LarsDirectory, "DeviceInfo.xml");
                WriteDeviceInfo(FullPath(file));
                reply["deviceInfoPath"] = file;
            }

            if (Arg(args, "asFound") == "yes")
            {
                reply["asFoundFolder"] = CopyData("AsFound");
            }

            if (Arg(args, "miracalinfo") == "yes")
            {
                var electrical = FullPath(Path.Combine(LarsDirectory, OrdersDirectory, "ElectricalInfo.xml"));
                var products = FullPath(Path.Combine(LarsDirectory, OrdersDirectory, "ProductsInfo.xml"));
                WriteLanes(electrical, "ElectricalInfo", false);
                WriteLanes(products, "ProductsInfo", true);
                reply["electricalInfoPath"] = electrical;
                reply["productsInfoPath"] = products;
            }

            return reply;
        }

        /// <summary>
        /// Copies the current data into LarsIII\name (replacing an earlier copy) and returns the folder.
        /// </summary>
        private string CopyData(string name)
        {
            var folder = Path.Combine(LarsDirectory, name);
            var full = FullPath(folder);
            if (Directory.Exists(full))
            {
                Directory.Delete(full, true);
            }

            WriteData(full);
            return folder;
        }

        /// <summary>
        /// Registers an order file of the file area and runs it: every lane weighs its test weight.
        /// A second order while one is open is a conflict; an order for another serial number is
        /// refused.
        /// </summary>
        private Dictionary<string, string> RegisterOrder(string orderPath)
        {
            if (string.IsNullOrEmpty(orderPath) || !File.Exists(FullPath(orderPath)))
            {
                return Data("status", "notFound");
            }

            if (_activeOrderId != null)
            {
                return Data("status", "conflict");
            }

            var order = new XmlDocument();
            try
            {
                order.Load(FullPath(orderPath));
            }
            catch (XmlException)
            {
                return Data("status", "invalid");
            }

            var serialNumber = order.GetElementsByTagName("SerialNumberOfDevice").Cast<XmlNode>().FirstOrDefault()?.InnerText;
            if (serialNumber != null && serialNumber != Settings.SerialNumber)
            {
                return Data("status", "wrongDevice");
            }

            var orderId = order.GetElementsByTagName("OrderId").Cast<XmlNode>().FirstOrDefault()?.InnerText
                          ?? order.GetElementsByTagName("CertificateID").Cast<XmlNode>().FirstOrDefault()?.InnerText
                          ?? Path.GetFileNameWithoutExtension(orderPath);
            var testWeights = order.GetElementsByTagName("TestWeight").Cast<XmlElement>().ToList();

            _activeOrderId = orderId;
            var resultFile = FullPath(Path.Combine(LarsDirectory, "miracalresult_" + orderId + ".xml"));
            using (var writer = XmlWriter.Create(resultFile, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("MiraCalResult");
                writer.WriteStartElement("Meta");
                writer.WriteElementString("Now", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
                writer.WriteElementString("OrderId", orderId);
                writer.WriteElementString("SerialNumberOfDevice", Settings.SerialNumber);
                writer.WriteEndElement();
                writer.WriteStartElement("Lanes");
                for (int i = 0; i < Settings.Lanes.Count; i++)
                {
                    var lane = Settings.Lanes[i];
                    var testWeight = TestWeightFor(testWeights, i + 1, lane);
                    var measured = Math.Round(testWeight * (1m + lane.SensitivityErrorPpm / 1000000m) / lane.Readability) * lane.Readability;
                    writer.WriteStartElement("Lane");
                    writer.WriteAttributeString("index", (i + 1).ToString(Invariant));
                    writer.WriteElementString("Unit", lane.WeightUnit);
                    writer.WriteElementString("TestWeight", testWeight.ToString(Invariant));
                    writer.WriteElementString("Measured", measured.ToString(Invariant));
                    writer.WriteElementString("Deviation", (measured - testWeight).ToString(Invariant));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            _results[orderId] = resultFile;
            return new Dictionary<string, string> { { "status", "OK" }, { "orderId", orderId } };
        }

        private static decimal TestWeightFor(List<XmlElement> testWeights, int laneIndex, SimulatedLane lane)
        {
            var element = testWeights.FirstOrDefault(w => w.GetAttribute("lane") == laneIndex.ToString(Invariant))
                          ?? testWeights.FirstOrDefault(w => w.GetAttribute("lane") == string.Empty);
            return element != null && decimal.TryParse(element.InnerText, NumberStyles.Float, Invariant, out var weight) ? weight : lane.TestWeight;
        }

        /// <summary>
        /// Writes a test order for the device into LarsIII and returns its path in the file area.
        /// </summary>
        private string WriteTestOrder(string orderId)
        {
            var file = Path.Combine(LarsDirectory, "miracalorder_" + orderId + ".xml");
            using (var writer = XmlWriter.Create(FullPath(file), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("MiraCalOrder");
                writer.WriteStartElement("Meta");
                writer.WriteElementString("Now", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
                writer.WriteElementString("OrderId", orderId);
                writer.WriteElementString("SerialNumberOfDevice", Settings.SerialNumber);
                writer.WriteEndElement();
                writer.WriteStartElement("TestWeights");
                for (int i = 0; i < Settings.Lanes.Count; i++)
                {
                    writer.WriteStartElement("TestWeight");
                    writer.WriteAttributeString("lane", (i + 1).ToString(Invariant));
                    writer.WriteString(Settings.Lanes[i].TestWeight.ToString(Invariant));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            return file;
        }

        private Dictionary<string, string> ResultOf(string orderId)
        {
            if (orderId != null && _results.TryGetValue(orderId, out var resultFile))
            {
                return new Dictionary<string, string> { { "status", "OK" }, { "resultPath", resultFile } };
            }

            return Data("status", orderId != null && orderId == _activeOrderId ? "pending" : "unknown");
        }

        /// <summary>
        /// Confirms that a result was taken, named by its path or its order id: the result file is
        /// removed and its order closed.
        /// </summary>
        private Dictionary<string, string> ConfirmResult(string resultPathOrOrderId)
        {
            var entry = _results.FirstOrDefault(r => r.Key == resultPathOrOrderId || r.Value == resultPathOrOrderId
                                                     || Path.GetFileName(r.Value) == Path.GetFileName(resultPathOrOrderId ?? ""));
            if (entry.Key == null)
            {
                return Data("status", "unknown");
            }

            File.Delete(entry.Value);
            _results.Remove(entry.Key);
            if (_activeOrderId == entry.Key)
            {
                _activeOrderId = null;
            }

            return Data("status", "OK");
        }

        /// <summary>
        /// Stops the open order; what it measured is handed out as its result.
        /// </summary>
        private Dictionary<string, string> DiscardOrder()
        {
            if (_activeOrderId == null)
            {
                return Data("status", "NoOrder");
            }

            var reply = Data("status", "Discarded");
            if (_results.TryGetValue(_activeOrderId, out var resultFile))
            {
                reply["resultPath"] = resultFile;
            }

            _activeOrderId = null;
            return reply;
        }

        private void WriteDeviceInfo(string file)
        {
            var elapsedHours = (decimal)(DateTime.Now - _startedAt).TotalHours;
            using (var writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("LarsIIIDeviceInfo");
                writer.WriteElementString("SerialNumber", Settings.SerialNumber);
                writer.WriteElementString("Model", Settings.Model);
                writer.WriteElementString("SoftwareRevision", Settings.SoftwareRevision);
                writer.WriteElementString("OSVersion", Settings.OSVersion);
                writer.WriteElementString("MainVersion", Settings.MainVersion);
                writer.WriteElementString("ControllerVersion", Settings.ControllerVersion);
                writer.WriteElementString("PhysicalLanes", Settings.Lanes.Count.ToString(Invariant));
                writer.WriteStartElement("Lanes");
                for (int i = 0; i < Settings.Lanes.Count; i++)
                {
                    var lane = Settings.Lanes[i];
                    writer.WriteStartElement("Lane");
                    writer.WriteElementString("Index", (i + 1).ToString(Invariant));
                    writer.WriteElementString("Text", lane.Text);
                    writer.WriteElementString("WeightUnit", lane.WeightUnit);
                    writer.WriteStartElement("InformationFromLoadcell");
                    writer.WriteElementString("LoadcellType", lane.LoadcellType);
                    writer.WriteElementString("LoadcellTypeText", lane.LoadcellTypeText);
                    writer.WriteElementString("LoadcellSerialNumber", lane.LoadcellSerialNumber);
                    writer.WriteElementString("LoadcellSoftwareVersion", lane.LoadcellSoftwareVersion);
                    writer.WriteStartElement("Ranges");
                    writer.WriteElementString("string", "0-" + lane.Capacity.ToString(Invariant) + " " + lane.WeightUnit + " d=" + lane.Readability.ToString(Invariant));
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteStartElement("Lifetime");
                writer.WriteElementString("PowerOn", (Settings.PowerOnHours + elapsedHours).ToString("0.00", Invariant));
                writer.WriteElementString("MotorOn", (Settings.MotorOnHours + elapsedHours).ToString("0.00", Invariant));
                writer.WriteElementString("Now", DateTime.Now.ToString("s", Invariant));
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The data of the checkweigher: its settings and the products its lanes are set up for.
        /// </summary>
        private void WriteData(string folder)
        {
            Directory.CreateDirectory(folder);
            using (var writer = XmlWriter.Create(Path.Combine(folder, "Settings.xml"), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Settings");
                writer.WriteElementString("SerialNumber", Settings.SerialNumber);
                writer.WriteElementString("Model", Settings.Model);
                writer.WriteElementString("SoftwareRevision", Settings.SoftwareRevision);
                writer.WriteEndElement();
            }

            WriteLanes(Path.Combine(folder, "Products.xml"), "Products", true);
        }

        private void WriteLanes(string file, string rootName, bool products)
        {
            using (var writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement(rootName);
                writer.WriteElementString("SerialNumberOfDevice", Settings.SerialNumber);
                for (int i = 0; i < Settings.Lanes.Count; i++)
                {
                    var lane = Settings.Lanes[i];
                    writer.WriteStartElement("Lane");
                    writer.WriteAttributeString("index", (i + 1).ToString(Invariant));
                    writer.WriteElementString("Unit", lane.WeightUnit);
                    if (products)
                    {
                        writer.WriteElementString("NominalWeight", lane.NominalWeight.ToString(Invariant));
                    }
                    else
                    {
                        writer.WriteElementString("LoadcellType", lane.LoadcellType);
                        writer.WriteElementString("Capacity", lane.Capacity.ToString(Invariant));
                        writer.WriteElementString("Readability", lane.Readability.ToString(Invariant));
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        private static string Arg(Dictionary<string, string> args, string name)
        {
            return args.TryGetValue(name, out var value) ? value : null;
        }

        private static Dictionary<string, string> Data(string key, string value)
        {
            return new Dictionary<string, string> { { key, value } };
        }

        private static string Reply(string command, Dictionary<string, string> data)
        {
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "ResponseToCommand", command },
                { "ResponseData", data }
            });
        }
    }
}
