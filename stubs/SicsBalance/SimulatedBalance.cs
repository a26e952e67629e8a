// Stand-in for a laboratory balance with the SICS text interface (the balances the SICS client of
// part 018 talks to). It answers the SICS commands the program sends from its own simulated load,
// zero point, tare, built-in weights, adjustment history, counters and stored settings: weight (S,
// SI in the host unit, SIU in the display unit of M21), zero (Z), tare (T, TA, TAC), identification
// (I2, I3, I4, I11, I14; the bridge's model and TDNR as XP0301, XP0303 hold them), internal adjustment
// (C3), mode switch (XP0600), restart (XP0400), command-set unlock (XU0000, XP0000, XM0000), serial
// number write (XP0304), tolerance profiles, min weigh data, histories and settings reads and writes,
// the external (C1), external service (M12), service (XP0624), factory zero (XP0605) and linearity
// (XP0622) adjustments, calibrations (XM1073, XM1074) and the height stops of a dosing head (XP2404,
// XP2401); of a moisture analyzer the user (XP0603 1) and built-in weight (MANSAV) adjustments and
// the terminal tests of faulty terminal parts. Unknown commands get "ES".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SicsBalance
{
    /// <summary>
    /// The answer of the balance to one command line.
    /// </summary>
    public class SicsReply
    {
        public SicsReply(IEnumerable<string> lines, bool closeConnection = false)
        {
            Lines = lines.ToList();
            CloseConnection = closeConnection;
        }

        public IReadOnlyList<string> Lines { get; }

        /// <summary>The balance restarts and drops the connection after the reply.</summary>
        public bool CloseConnection { get; }
    }

    /// <summary>
    /// A simulated SICS balance. Tests put load on it (<see cref="Load"/>) and read what it was
    /// asked (<see cref="ReceivedCommands"/>); <see cref="SicsBalanceServer"/> makes it reachable
    /// over TCP.
    /// </summary>
    public class SimulatedBalance
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly object _sync = new object();
        private readonly Dictionary<string, string[]> _settings;
        private readonly Dictionary<string, IndexedSetting> _tables;
        private readonly List<string> _receivedCommands = new List<string>();
        private readonly List<string[]> _toleranceProfiles = new List<string[]>();
        private readonly List<string[]> _minWeighEntries = new List<string[]>();
        private readonly List<string[]> _serviceAdjustments = new List<string[]>();
        private readonly List<string[]> _userAdjustments = new List<string[]>();
        private readonly List<string[]> _serviceRecords = new List<string[]>();
        private readonly HashSet<int> _unlockedCommandSets = new HashSet<int>();
        private readonly DateTime _poweredUpAt = DateTime.Now;

        private decimal _load;
        private decimal _zeroPoint;
        private decimal _tare;
        private int _appliedWeights;
        private int _settlingLeft;
        private decimal _sensitivityErrorPpm;
        private decimal _zeroDrift;
        private decimal _linearityError;
        private int _heightStopPosition;
        private readonly List<string[]> _calibrations = new List<string[]>();
        private int _mode;
        private bool _poweredOn = true;
        private long _weighings;
        private decimal _loadWeighed;
        private long _keyPresses = 1234;
        private long _weightMovements;
        private long _applicationActivations = 3;
        private DateTime _operatingSince = DateTime.Now.AddHours(-1000);
        private DateTime _backlightSince = DateTime.Now.AddHours(-800);
        private DateTime _lastService = DateTime.Now.AddHours(-200);

        public SimulatedBalance(SimulatedBalanceSettings settings = null)
        {
            Settings = settings ?? new SimulatedBalanceSettings();
            _settings = Settings.FactorySettings.ToDictionary(s => s.Key, s => s.Value.ToArray());
            // The model designation and TDNR of the weighing bridge, as a type data load writes them.
            if (!_settings.ContainsKey("XP0301"))
            {
                _settings["XP0301"] = new[] { Settings.BridgeModel ?? Settings.Model };
            }

            if (!_settings.ContainsKey("XP0303"))
            {
                _settings["XP0303"] = new[] { Settings.Tdnr };
            }

            _tables = Settings.FactoryTables.ToDictionary(t => t.Code, t => new IndexedSetting(t.Code, t.KeyCount, t.Rows.Select(r => r.ToArray()).ToArray()));
            _tables["XM0021"] = new IndexedSetting("XM0021", 1, Components().Select((c, i) => new[] { i.ToString(Invariant), c.Name, c.SoftwareVersion }).ToArray());
            _sensitivityErrorPpm = Settings.SensitivityErrorPpm;
            _zeroDrift = Settings.ZeroDrift;
            _linearityError = Settings.LinearityErrorGram;
            _calibrations.Add(new[] { "1", "CERT-1", "Factory calibration", "2024-01-10", "2030-01-10", "0", "0", "2", "1", "0" });
            _toleranceProfiles.Add(new[] { "1", "Standard", "0", "1", "11", "0", "0", "2", "1", "0" });
        }

        public SimulatedBalanceSettings Settings { get; }

        /// <summary>
        /// The load on the pan in gram (without the built-in weights). Changing it makes the next
        /// readings dynamic.
        /// </summary>
        public decimal Load
        {
            get { lock (_sync) return _load; }
            set
            {
                lock (_sync)
                {
                    _load = value;
                    _settlingLeft = Settings.SettlingReadings;
                }
            }
        }

        /// <summary>
        /// The mode set with XP0600 (0 normal, 1 service).
        /// </summary>
        public int Mode
        {
            get { lock (_sync) return _mode; }
        }

        public decimal Tare
        {
            get { lock (_sync) return _tare; }
        }

        /// <summary>
        /// The signal of the empty pan in gram until a factory zero adjustment (XP0605).
        /// </summary>
        public decimal ZeroDrift
        {
            get { lock (_sync) return _zeroDrift; }
        }

        /// <summary>
        /// The linearity error at half the capacity in gram until a linearity adjustment (XP0622).
        /// </summary>
        public decimal LinearityError
        {
            get { lock (_sync) return _linearityError; }
        }

        /// <summary>
        /// The calibrations kept in the balance (XM1073): id, certificate, description, date, due
        /// date, weighing mode, environment, value release, auto zero, readability.
        /// </summary>
        public IReadOnlyList<string[]> Calibrations
        {
            get { lock (_sync) return _calibrations.Select(r => r.ToArray()).ToList(); }
        }

        /// <summary>
        /// The value of a plain setting as the balance holds it, e.g. "M02".
        /// </summary>
        public string[] GetSetting(string code)
        {
            lock (_sync)
            {
                string[] values;
                return _settings.TryGetValue(code, out values) ? values.ToArray() : null;
            }
        }

        /// <summary>
        /// The rows of an indexed setting, e.g. "XM1110".
        /// </summary>
        public IReadOnlyList<string[]> GetTable(string code)
        {
            lock (_sync)
            {
                IndexedSetting table;
                return _tables.TryGetValue(code, out table) ? table.Rows.Select(r => r.ToArray()).ToList() : new List<string[]>();
            }
        }

        /// <summary>
        /// The tolerance profiles (id, name, calibration id, default, units, modes...).
        /// </summary>
        public IReadOnlyList<string[]> ToleranceProfiles
        {
            get { lock (_sync) return _toleranceProfiles.Select(r => r.ToArray()).ToList(); }
        }

        /// <summary>
        /// Every command line received, in order.
        /// </summary>
        public IReadOnlyList<string> ReceivedCommands
        {
            get { lock (_sync) return _receivedCommands.ToList(); }
        }

        /// <summary>
        /// Handles one command line and returns the reply lines.
        /// </summary>
        public SicsReply Handle(string line)
        {
            lock (_sync)
            {
                _receivedCommands.Add(line);
                var tokens = SicsLine.Tokenize(line);
                if (tokens.Count == 0)
                {
                    return Reply("ES");
                }

                var code = tokens[0];
                var args = tokens.Skip(1).ToList();
                if (!_poweredOn && code != "PWR")
                {
                    return Reply(SicsLine.Format(code, "I"));
                }

                try
                {
                    return HandleCommand(code, args);
                }
                catch (FormatException)
                {
                    return Reply(SicsLine.Format(code, "L"));
                }
                catch (OverflowException)
                {
                    return Reply(SicsLine.Format(code, "L"));
                }
            }
        }

        private SicsReply HandleCommand(string code, List<string> args)
        {
            switch (code)
            {
                case "XP0620":
                case "C5":
                    return StepControl(code, args);
                case "XP0623":
                case "XP0632":
                case "C2":
                case "XP0624" when _stepControl || (args.Count == 1 && args[0] == "C"):
                    return StepControlledAdjustment(code, args);
                case "@":
                    _tare = 0;
                    return Reply(Identification());
                case "S":
                    _settlingLeft = 0;
                    return Reply(WeightLine("S", true, HostUnit));
                case "SI":
                    return Reply(WeightLine("S", NextReadingStable(), HostUnit));
                case "SIU":
                    return Reply(WeightLine("SIU", NextReadingStable(), "1"));
                case "SXI":
                    return Reply(WeightRecord(NextReadingStable()));
                case "Z":
                    return Zero();
                case "T":
                    return TareBalance();
                case "TA":
                    return PresetTare(args);
                case "TAC":
                    _tare = 0;
                    return Reply("TAC A");
                case "I2":
                    return Reply(SicsLine.Format("I2", "A", new[] { Settings.Model + " " + Format(Settings.Capacity) + " g" }));
                case "I3":
                    return Reply(SicsLine.Format("I3", "A", new[] { Settings.SoftwareVersion + " " + Settings.Tdnr }));
                case "I4":
                    return Reply(Identification());
                case "I11":
                    return Reply(SicsLine.Format("I11", "A", new[] { Settings.Model }));
                case "I14" when _tables.ContainsKey("I14"):
                    return Indexed(_tables["I14"], args);
                case "I14":
                    return ComponentList(args);
                case "I85":
                    return ListReply("I85", _serviceRecords);
                case "C3":
                    return InternalAdjustment();
                case "XP0603" when args.Count == 2:
                    return ExternalUserAdjustment(args);
                case "XP0603":
                    return StandardAdjustment(args);
                case "MANSAV":
                    return BuiltInWeightServiceAdjustment(args);
                case "C1":
                    return ExternalAdjustment();
                case "XP0605":
                    return FactoryZeroAdjustment();
                case "XP0622":
                    return LinearityAdjustment(args);
                case "XP0624" when Settings.ServiceCommandsInSicsMode && _mode == 0:
                    return InSicsMode(() => ServiceSensitivityAdjustment(args));
                case "XP0624":
                    return ServiceSensitivityAdjustment(args);
                case "XP2404":
                    return MoveHeightStop(args);
                case "XP2401":
                    return ReadHeightStop(args);
                case "XM0041" when args.Count == 2 && args[0] == QuantosPinDevice && _tables.ContainsKey("XM0041"):
                    return MoveQuantosPin(args);
                case "XM0059":
                    return DosePowder(args);
                case "XM1073":
                    return Calibration(args);
                case "XM1074":
                    return Delete(code, _calibrations, args, 1);
                case "M12" when args.Count == 0:
                    return ExternalServiceAdjustment();
                case "M12":
                    return Reply("M12 A");
                case "XP3100":
                case "XP3101":
                case "XP3102":
                case "XP3103":
                    return BootMonitor(code, args);
                case "PWR":
                    return Power(args);
                case "XP0000" when args.Count == 0:
                    return HooverParameterList();
                case "XM0001":
                    return Reply(SicsLine.Format(code, "A", HooverParameters()));
                case "XM0002":
                    return HooverStream(code, args);
                case "XM0003":
                case "XM0004":
                    return Reply(SicsLine.Format(code, "A"));
                case "XU0000":
                case "XP0000":
                case "XM0000":
                    return Unlock(code, args);
                case "XP0304":
                    if (args.Count == 0)
                    {
                        return Reply(SicsLine.Format(code, "A", new[] { Settings.SerialNumber }));
                    }

                    // Writes the serial number that I4 reports from now on.
                    Settings.SerialNumber = args[0];
                    return Reply(SicsLine.Format(code, "A"));
                case "XA1004" when args.Count == 1:
                    // Writes the terminal's serial number that I14 reports from now on.
                    Settings.TerminalSerialNumber = args[0];
                    return Reply(SicsLine.Format(code, "A"));
                case "XP0197":
                    // Block 97: the gross signal and whether it is stable (1) or settling (0).
                    return Reply(SicsLine.Format(code, "A", new[] { (RawGross - _zeroPoint).ToString(Invariant), NextReadingStable() ? "1" : "0", "g" }));
                case "XP0339":
                    // Minimum weigh range: decimals, upper limit (the capacity), lower limit, accuracy and class.
                    return Reply(SicsLine.Format(code, "A", new[] { Settings.Decimals.ToString(Invariant), Format(Settings.Capacity), Format(0m), "0", "0" }));
                case "XP0107":
                    // Block 7: the raw load cell signal.
                    return Reply(SicsLine.Format(code, "A", new[] { RawGross.ToString(Invariant) }));
                case "XP0126":
                    return Reply(SicsLine.Format(code, "A", new[] { Settings.Temperature.ToString(Invariant) }));
                case "XP0327":
                    return Reply(SicsLine.Format(code, "A", new[] { Settings.BuiltInWeights.ToString(Invariant) }));
                case "XP0328":
                    return ApplyBuiltInWeights(args);
                case "XP0400":
                    _tare = 0;
                    _settlingLeft = Settings.SettlingReadings;
                    return new SicsReply(new[] { "XP0400 A" }, true);
                case "XP0600":
                    if (args.Count == 0)
                    {
                        return Reply(SicsLine.Format(code, "A", new[] { _mode.ToString(Invariant) }));
                    }

                    _mode = int.Parse(args[0], Invariant);
                    return Restarted(code);
                case "XM0014":
                case "XA0002":
                case "XP0701":
                    // Restarts (XP0701 ends a type data load of the AX/MX/UMX balances).
                    return Restarted(code);
                case "XP0700":
                    if (args.Count == 0)
                    {
                        break;
                    }

                    _settings["XP0700"] = new[] { "0", "0" };
                    return Restarted(code);
                case "XM0029":
                    return ListReply(code, _serviceAdjustments);
                case "XM0030":
                    return ListReply(code, _userAdjustments);
                case "XM1001":
                    if (args.Count == 3)
                    {
                        _lastService = DateTime.Now;
                    }

                    break;
                case "XM1002":
                    if (args.Count == 3)
                    {
                        // Setting the next service date closes a service: it joins the service
                        // history with the last service date (today if none is set).
                        var last = GetSetting("XM1001");
                        var serviceDate = last[2] == "0" ? DateTime.Today.ToString("dd.MM.yyyy", Invariant) : DateText(last);
                        _serviceRecords.Add(new[] { serviceDate, DateText(args), GetSetting("XM1013")[0] });
                    }

                    break;
                case "XP2301":
                    if (args.Count > 0)
                    {
                        // Inclinometer operations: 0 restart, 1 and 2 the two adjustment steps
                        // (then awaiting the off-centred level indicator), 3 advance (to the centred
                        // one, then done), 4 and 5 light on/off (status kept). The status bits: 1
                        // level ok, 2 and 4 awaiting the off-centred and centred indicator, 8 done.
                        int current = int.Parse(_settings["XP2301"][0], Invariant);
                        int[] statusAfter = { 1, 1, 2, current == 2 ? 4 : 8, current, current };
                        int operation = int.Parse(args[0], Invariant);
                        if (operation < 0 || operation >= statusAfter.Length)
                        {
                            return Reply("XP2301 L");
                        }

                        _settings["XP2301"] = new[] { statusAfter[operation].ToString(Invariant) };
                        return Reply(SicsLine.Format(code, "A", _settings["XP2301"]));
                    }

                    break;
                case "XM1071":
                    return ToleranceProfile(args);
                case "XM1072":
                    return Delete(code, _toleranceProfiles, args, 1);
                case "XM1075":
                    return MinWeighEntry(args);
                case "XM1076":
                    return Delete(code, _minWeighEntries, args, 2);
                case "HA24":
                case "XM0028":
                case "XM1036":
                case "XM1038":
                case "XM1042":
                case "XM1061":
                case "XP0163":
                case "XP0243":
                    return DryerUnit(code, args);
                case "XU0004":
                    return ListReply(code, _changes);
                case var test when Settings.TerminalFaults.Contains(test):
                    // The terminal test of a faulty part: "I" with the outcome 2, failed (1 would
                    // be a test the operator did not complete).
                    return Reply(SicsLine.Format(test, "I", new[] { "2" }));
                case "XU0005":
                    return FirmwareHistory(code);
                case "XP0307":
                    return LastServiceDateAxMxUmx(code, args);
                // Keep this case last: a write of a plain setting joins the change history.
                case var setting when args.Count > 0 && _settings.ContainsKey(setting) && !_tables.ContainsKey(setting):
                    return ChangeSetting(setting, args);
            }

            SicsReply counter;
            if (TryCounter(code, args, out counter))
            {
                return counter;
            }

            IndexedSetting table;
            if (_tables.TryGetValue(code, out table))
            {
                return Indexed(table, args);
            }

            string[] values;
            if (_settings.TryGetValue(code, out values))
            {
                if (args.Count == 0)
                {
                    return Reply(SicsLine.Format(code, "A", values));
                }

                _settings[code] = args.ToArray();
                return Reply(SicsLine.Format(code, "A"));
            }

            return Reply("ES");
        }

        private bool NextReadingStable()
        {
            if (_settlingLeft > 0)
            {
                _settlingLeft--;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load on the load cell as the balance weighs it, relative to the factory zero.
        /// </summary>
        private decimal RawGross => LoadCellSignal(_load + _appliedWeights * Settings.BuiltInWeightMass);

        /// <summary>
        /// The reading of a load: its sensitivity error, the linearity error (a parabola through
        /// zero and the capacity, largest at half the capacity) and the zero drift.
        /// </summary>
        private decimal LoadCellSignal(decimal load)
        {
            var fraction = load / Settings.Capacity;
            return load * (1 + _sensitivityErrorPpm / 1000000m) + 4 * _linearityError * fraction * (1 - fraction) + _zeroDrift;
        }

        /// <summary>The host unit of M21 (index 0), in which S and SI answer.</summary>
        private const string HostUnit = "0";

        /// <summary>
        /// The weight line in the unit M21 holds at the index (0 host, 1 display; unit ids 0 g, 1 kg,
        /// 3 mg), with the decimals of the readability in that unit.
        /// </summary>
        private string WeightLine(string code, bool stable, string unitIndex)
        {
            _weighings++;
            var gross = RawGross - _zeroPoint;
            if (RawGross > Settings.Capacity * 1.01m)
            {
                return SicsLine.Format(code, "+");
            }

            if (gross < -Settings.Capacity * 0.05m)
            {
                return SicsLine.Format(code, "-");
            }

            var net = Math.Round(gross - _tare, Settings.Decimals);
            if (stable)
            {
                _loadWeighed += Math.Max(net, 0);
            }

            IndexedSetting units;
            var unit = _tables.TryGetValue("M21", out units) ? units.Rows.Where(r => r[0] == unitIndex).Select(r => r[1]).FirstOrDefault() : null;
            var value = unit == "1" ? (net / 1000).ToString("F" + (Settings.Decimals + 3), Invariant)
                : unit == "3" ? (net * 1000).ToString("F" + Math.Max(Settings.Decimals - 3, 0), Invariant)
                : Format(net);
            return code + (stable ? " S " : " D ") + value.PadLeft(10) + (unit == "1" ? " kg" : unit == "3" ? " mg" : " g");
        }

        /// <summary>
        /// The SXI data record of the industry balances: the status, then gross, net and tare,
        /// each as a label (G, N, T), its value and its unit, e.g. "SX S G 12.5000 g N 12.0000 g T 0.5000 g".
        /// </summary>
        private string WeightRecord(bool stable)
        {
            var gross = RawGross - _zeroPoint;
            if (RawGross > Settings.Capacity * 1.01m)
            {
                return SicsLine.Format("SX", "+");
            }

            var net = Math.Round(gross - _tare, Settings.Decimals);
            return "SX " + (stable ? "S" : "D") + " G " + Format(gross) + " g N " + Format(net) + " g T " + Format(_tare) + " g";
        }

        private SicsReply Zero()
        {
            var raw = RawGross;
            if (raw > Settings.Capacity * Settings.ZeroRangePercent / 100)
            {
                return Reply("Z +");
            }

            if (raw < -Settings.Capacity * Settings.ZeroRangePercent / 100)
            {
                return Reply("Z -");
            }

            _zeroPoint = raw;
            _tare = 0;
            _settlingLeft = 0;
            return Reply("Z A");
        }

        private SicsReply TareBalance()
        {
            if (RawGross > Settings.Capacity * 1.01m)
            {
                return Reply("T +");
            }

            _tare = Math.Round(RawGross - _zeroPoint, Settings.Decimals);
            _settlingLeft = 0;
            return Reply("T S " + Format(_tare).PadLeft(10) + " g");
        }

        private SicsReply PresetTare(List<string> args)
        {
            if (args.Count > 0)
            {
                decimal value = decimal.Parse(args[0], NumberStyles.Float, Invariant);
                var unit = args.Count > 1 ? args[1] : "g";
                _tare = Math.Round(ToGram(value, unit), Settings.Decimals);
            }

            return Reply(SicsLine.Format("TA", "A", new[] { Format(_tare), "g" }));
        }

        private static decimal ToGram(decimal value, string unit)
        {
            switch (unit)
            {
                case "kg":
                    return value * 1000;
                case "mg":
                    return value / 1000;
                case "g":
                    return value;
                default:
                    throw new FormatException();
            }
        }

        private bool _stepControl;
        private readonly Dictionary<string, Queue<string>> _pendingSteps = new Dictionary<string, Queue<string>>();

        /// <summary>
        /// XP0620 (service mode) and C5 (user mode) with 1 or 0 switch the step control on or off:
        /// with it the adjustments stop at each step that needs the operator.
        /// </summary>
        private SicsReply StepControl(string code, List<string> args)
        {
            if (args.Count != 1 || (args[0] != "0" && args[0] != "1"))
            {
                return Reply(SicsLine.Format(code, "L"));
            }

            _stepControl = args[0] == "1";
            return Reply(SicsLine.Format(code, "A"));
        }

        /// <summary>
        /// The adjustments of the OEM balances that know step control. XP0623 ctrl weight (standard
        /// adjustment): "B code reference unit reading deviation", code 3 initialising, 1 the weight
        /// to apply, 0 adjusted. XP0632 method weight (linearity, three points with half the weight
        /// each): "B step flag method pattern load" as XP0622, W while the weights change. XP0624 with
        /// the weight: the steps of XP0624 in service mode, R while the weight is loaded or unloaded. C2 (user adjustment with
        /// the external weight M19): "B step R unit value weight", the weight to load, then 0 to
        /// unload. With step control on, the line of a step that needs the operator has the status
        /// C and ends the reply; "code C" gives the lines up to the next such step.
        /// </summary>
        private SicsReply StepControlledAdjustment(string code, List<string> args)
        {
            Queue<string> pending;
            if (args.Count == 1 && args[0] == "C")
            {
                return _pendingSteps.TryGetValue(code, out pending) && pending.Count > 0
                    ? NextSteps(pending)
                    : Reply(SicsLine.Format(code, "I"));
            }

            // Each step: whether it waits for the operator, and its values.
            var steps = new List<KeyValuePair<bool, string[]>>();
            decimal weight;
            switch (code)
            {
                case "XP0623":
                    if (args.Count != 2 || !decimal.TryParse(args[1], NumberStyles.Number, Invariant, out weight) || weight <= 0 || weight > Settings.Capacity)
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    var reading = Math.Round(weight * (1 + _sensitivityErrorPpm / 1000000m), Settings.Decimals);
                    steps.Add(new KeyValuePair<bool, string[]>(false, new[] { "3", Format(weight), "g", Format(0m), Format(0m) }));
                    steps.Add(new KeyValuePair<bool, string[]>(true, new[] { "1", Format(weight), "g", Format(0m), Format(0m) }));
                    steps.Add(new KeyValuePair<bool, string[]>(false, new[] { "0", Format(weight), "g", Format(reading), Format(reading - weight) }));
                    _zeroPoint = RawGross;
                    _tare = 0;
                    _sensitivityErrorPpm = 0;
                    _weightMovements += 2;
                    break;
                case "XP0632":
                    if (args.Count != 2 || !decimal.TryParse(args[1], NumberStyles.Number, Invariant, out weight) || weight <= 0 || weight > Settings.Capacity)
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    var testWeight = Math.Round(weight / 2, Settings.Decimals);
                    var patterns = new[] { "1+0", "1+2", "0+2", "0+0" };
                    for (int step = 0; step < patterns.Length; step++)
                    {
                        var load = (patterns[step].Count(c => c != '0' && c != '+')) * testWeight;
                        var values = new[] { (step + 1).ToString(Invariant), "W", args[0], patterns[step], Format(LoadCellSignal(load) - LoadCellSignal(0)) + " g" };
                        steps.Add(new KeyValuePair<bool, string[]>(true, values));
                        steps.Add(new KeyValuePair<bool, string[]>(false, values.Select((v, i) => i == 1 ? "R" : v).ToArray()));
                    }

                    _linearityError = 0;
                    _weightMovements += patterns.Length;
                    break;
                case "XP0624":
                    if (args.Count != 1 || !decimal.TryParse(args[0], NumberStyles.Number, Invariant, out weight) || weight <= 0 || weight > Settings.Capacity)
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    foreach (var step in new[] { "1", "2" })
                    {
                        steps.Add(new KeyValuePair<bool, string[]>(true, new[] { step, "R", "g", Format(weight), string.Empty }));
                        steps.Add(new KeyValuePair<bool, string[]>(false, new[] { step, "D", "g", Format(weight), string.Empty }));
                    }

                    var correction = Math.Round((LoadCellSignal(weight) - LoadCellSignal(0)) / weight * 100 - 100, 6).ToString(Invariant);
                    steps.Add(new KeyValuePair<bool, string[]>(false, new[] { "3", "C", "g", Format(weight), correction }));
                    _sensitivityErrorPpm = 0;
                    _weightMovements += 2;
                    break;
                default:
                    var value = _settings["M19"][0];
                    var unit = _settings["M19"][1];
                    steps.Add(new KeyValuePair<bool, string[]>(true, new[] { "1", "R", unit, value, value + " " + unit }));
                    steps.Add(new KeyValuePair<bool, string[]>(true, new[] { "2", "R", unit, value, Format(0m) + " " + unit }));
                    _sensitivityErrorPpm = 0;
                    _weightMovements += 2;
                    break;
            }

            pending = new Queue<string>(steps.Select(step => SicsLine.Format(code, step.Key && _stepControl ? "C" : "B", step.Value)));
            pending.Enqueue(SicsLine.Format(code, "A"));
            _pendingSteps[code] = pending;
            return NextSteps(pending);
        }

        /// <summary>
        /// The pending lines up to and with the next one that waits for the operator.
        /// </summary>
        private static SicsReply NextSteps(Queue<string> pending)
        {
            var lines = new List<string>();
            while (pending.Count > 0)
            {
                lines.Add(pending.Dequeue());
                if (SicsLine.Tokenize(lines[lines.Count - 1])[1] == "C")
                {
                    break;
                }
            }

            return new SicsReply(lines);
        }

        private SicsReply InternalAdjustment()
        {
            if (Settings.BuiltInWeights == 0)
            {
                return Reply("C3 I");
            }

            // The built-in weights are loaded and the sensitivity is corrected to them.
            var reference = Settings.BuiltInWeights * Settings.BuiltInWeightMass;
            var deviation = Math.Round(reference * _sensitivityErrorPpm / 1000000m, Settings.Decimals);
            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            _userAdjustments.Add(AdjustmentRecord(5, 1, 0, reference, deviation));
            return Reply("C3 B", "C3 A");
        }

        /// <summary>
        /// XP0603 with the reference weight in gram: the operator takes the pan empty (zero), puts
        /// the reference weight on, and the sensitivity is corrected to it. Each step is reported
        /// as "XP0603 B step value": 0 zero set, 1 weight applied, 3 load signal read (the reading
        /// before the correction), 4 adjusted (the deviation corrected).
        /// </summary>
        private SicsReply StandardAdjustment(List<string> args)
        {
            decimal reference;
            if (args.Count != 1 || !decimal.TryParse(args[0], NumberStyles.Number, Invariant, out reference)
                || reference <= 0 || reference > Settings.Capacity)
            {
                return Reply("XP0603 L");
            }

            _zeroPoint = RawGross;
            _tare = 0;
            var measured = Math.Round(reference * (1 + _sensitivityErrorPpm / 1000000m), Settings.Decimals);
            var deviation = measured - reference;
            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            return Reply(
                SicsLine.Format("XP0603", "B", new[] { "0", Format(0m) }),
                SicsLine.Format("XP0603", "B", new[] { "1", Format(reference) }),
                SicsLine.Format("XP0603", "B", new[] { "3", Format(measured) }),
                SicsLine.Format("XP0603", "B", new[] { "4", Format(deviation) }),
                "XP0603 A");
        }

        /// <summary>
        /// XP0603 1 with the weight in gram: the moisture analyzer's user adjustment with the
        /// externally defined weight. The analyzer asks for the weight, then for the empty pan
        /// (each a "B" line without values), and corrects the sensitivity to the weight.
        /// </summary>
        private SicsReply ExternalUserAdjustment(List<string> args)
        {
            decimal weight;
            if (args[0] != "1" || !decimal.TryParse(args[1], NumberStyles.Number, Invariant, out weight)
                || weight <= 0 || weight > Settings.Capacity)
            {
                return Reply("XP0603 L");
            }

            _zeroPoint = RawGross;
            _tare = 0;
            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            return Reply("XP0603 B", "XP0603 B", "XP0603 A");
        }

        /// <summary>
        /// MANSAV B with the weight in gram (service mode): the moisture analyzer's adjustment with
        /// its built-in weight of that mass. Each step as "MANSAV B step value": 0 finding the
        /// sensitivity (the weight), 1 the zero point measured, 2 the weight measured (the reading
        /// before the correction), 3 the scale adjusted (the deviation corrected).
        /// </summary>
        private SicsReply BuiltInWeightServiceAdjustment(List<string> args)
        {
            if (_mode != 1 || Settings.BuiltInWeights == 0)
            {
                return Reply("MANSAV I");
            }

            decimal weight;
            if (args.Count != 2 || args[0] != "B" || !decimal.TryParse(args[1], NumberStyles.Number, Invariant, out weight)
                || weight <= 0 || weight > Settings.Capacity)
            {
                return Reply("MANSAV L");
            }

            _zeroPoint = RawGross;
            _tare = 0;
            var measured = Math.Round(weight * (1 + _sensitivityErrorPpm / 1000000m), Settings.Decimals);
            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            return Reply(
                SicsLine.Format("MANSAV", "B", new[] { "0", Format(weight) }),
                SicsLine.Format("MANSAV", "B", new[] { "1", Format(0m) }),
                SicsLine.Format("MANSAV", "B", new[] { "2", Format(measured) }),
                SicsLine.Format("MANSAV", "B", new[] { "3", Format(measured - weight) }),
                "MANSAV A");
        }

        /// <summary>
        /// C1: the adjustment with the external weight of M19. The balance asks for the weight
        /// ("C1 B value unit"), then for the empty pan ("C1 B 0 unit"), and corrects the
        /// sensitivity to the weight.
        /// </summary>
        private SicsReply ExternalAdjustment()
        {
            var weight = decimal.Parse(_settings["M19"][0], NumberStyles.Number, Invariant);
            var unit = _settings["M19"][1];
            if (ToGram(weight, unit) > Settings.Capacity)
            {
                return Reply("C1 I");
            }

            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            return Reply(
                SicsLine.Format("C1", "B", new[] { _settings["M19"][0], unit }),
                SicsLine.Format("C1", "B", new[] { Format(0m), unit }),
                "C1 A");
        }

        /// <summary>
        /// M12 without a beep variant: the service adjustment with the external weight of M19. The
        /// balance asks for the weight ("M12 B 1 \"value unit\""), then for the empty pan
        /// ("M12 B 2 \"0 unit\""), and corrects the sensitivity to the weight.
        /// </summary>
        private SicsReply ExternalServiceAdjustment()
        {
            var weight = decimal.Parse(_settings["M19"][0], NumberStyles.Number, Invariant);
            var unit = _settings["M19"][1];
            if (ToGram(weight, unit) > Settings.Capacity)
            {
                return Reply("M12 I");
            }

            _zeroPoint = RawGross;
            _tare = 0;
            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            return Reply(
                SicsLine.Format("M12", "B", new[] { "1", _settings["M19"][0] + " " + unit }),
                SicsLine.Format("M12", "B", new[] { "2", Format(0m) + " " + unit }),
                "M12 A");
        }

        /// <summary>
        /// XP0605 (service mode): the signal of the empty pan becomes the factory zero. With load
        /// on the pan the balance answers "XP0605 +".
        /// </summary>
        private SicsReply FactoryZeroAdjustment()
        {
            if (_mode != 1)
            {
                return Reply("XP0605 I");
            }

            if (Math.Abs(RawGross - _zeroDrift) > Settings.Capacity * 0.02m)
            {
                return Reply("XP0605 +");
            }

            _zeroDrift = 0;
            _zeroPoint = 0;
            _tare = 0;
            _settlingLeft = Settings.SettlingReadings;
            return Reply("XP0605 A");
        }

        /// <summary>
        /// XP0622 with the method (service mode; 1 three points internal, 2 three points external,
        /// 4 five points external): each step as "XP0622 B step flag method pattern load", flag W
        /// for the weights to change and R while measuring, the pattern naming the test weights on
        /// the pan (e.g. "1+2"), the load their sum as the balance reads it before the correction.
        /// Then the linearity error is corrected.
        /// </summary>
        private SicsReply LinearityAdjustment(List<string> args)
        {
            if (_mode != 1)
            {
                return Reply("XP0622 I");
            }

            string[][] patterns;
            switch (args.Count == 1 ? args[0] : string.Empty)
            {
                case "1":
                    if (Settings.BuiltInWeights == 0)
                    {
                        return Reply("XP0622 I");
                    }

                    patterns = new[] { new[] { "INT", "INT" } };
                    break;
                case "2":
                    patterns = new[] { new[] { "1", "0" }, new[] { "1", "2" }, new[] { "0", "2" }, new[] { "0", "0" } };
                    break;
                case "4":
                    patterns = new[]
                    {
                        new[] { "1", "0", "0", "0" }, new[] { "1", "2", "0", "0" }, new[] { "1", "2", "3", "0" }, new[] { "1", "2", "3", "4" },
                        new[] { "0", "2", "3", "4" }, new[] { "0", "2", "3", "0" }, new[] { "0", "2", "0", "0" }, new[] { "0", "0", "0", "0" }
                    };
                    break;
                default:
                    return Reply("XP0622 L");
            }

            // The test weights split the capacity: halves for three points, quarters for five.
            var testWeight = Math.Round(Settings.Capacity / (args[0] == "4" ? 4 : 2), Settings.Decimals);
            _zeroPoint = RawGross;
            var lines = new List<string>();
            for (int step = 0; step < patterns.Length; step++)
            {
                var weights = patterns[step].Count(w => w != "0");
                var load = args[0] == "1" ? Settings.BuiltInWeights * Settings.BuiltInWeightMass : weights * testWeight;
                var reading = Format(LoadCellSignal(load) - _zeroPoint) + " g";
                foreach (var flag in new[] { "W", "R" })
                {
                    lines.Add(SicsLine.Format("XP0622", "B", new[] { (step + 1).ToString(Invariant), flag, args[0], string.Join("+", patterns[step]), reading }));
                }
            }

            _linearityError = 0;
            _weightMovements += patterns.Length;
            lines.Add("XP0622 A");
            return new SicsReply(lines);
        }

        /// <summary>
        /// XP0624 (service mode) with the reference weight in gram, or without one for the
        /// built-in weights: each step as "XP0624 B step kind unit weight correction", kind R for
        /// the weight to load (odd step) or unload (even step; step 1 of the built-in weights
        /// pushes them), D while measuring, C with the correction in percent. Then the sensitivity
        /// is corrected.
        /// </summary>
        private SicsReply ServiceSensitivityAdjustment(List<string> args)
        {
            if (_mode != 1 || (args.Count == 0 && Settings.BuiltInWeights == 0))
            {
                return Reply("XP0624 I");
            }

            decimal reference = Settings.BuiltInWeights * Settings.BuiltInWeightMass;
            if (args.Count > 0 && (!decimal.TryParse(args[0], NumberStyles.Number, Invariant, out reference) || reference <= 0 || reference > Settings.Capacity))
            {
                return Reply("XP0624 L");
            }

            var weight = args.Count > 0 ? Format(reference) : string.Empty;
            var correction = Math.Round((LoadCellSignal(reference) - LoadCellSignal(0)) / reference * 100 - 100, 6).ToString(Invariant);
            var lines = new List<string>();
            foreach (var step in new[] { "1", "2" })
            {
                lines.Add(SicsLine.Format("XP0624", "B", new[] { step, "R", "g", weight, string.Empty }));
                lines.Add(SicsLine.Format("XP0624", "B", new[] { step, "D", "g", weight, string.Empty }));
            }

            lines.Add(SicsLine.Format("XP0624", "B", new[] { "3", "C", "g", weight, correction }));
            lines.Add("XP0624 A");
            _sensitivityErrorPpm = 0;
            _weightMovements += 2;
            return new SicsReply(lines);
        }

        /// <summary>
        /// A service command in the SICS mode (XP0600 0) of a balance that takes it there as in
        /// service mode; the mode stays as it is.
        /// </summary>
        private SicsReply InSicsMode(Func<SicsReply> serviceCommand)
        {
            _mode = 1;
            try
            {
                return serviceCommand();
            }
            finally
            {
                _mode = 0;
            }
        }

        /// <summary>
        /// XP2404 11 0 direction drives the dosing head against the upper (1) or lower (-1) height
        /// stop, or back to neutral (0).
        /// </summary>
        private SicsReply MoveHeightStop(List<string> args)
        {
            int direction;
            if (args.Count != 3 || args[0] != "11" || !int.TryParse(args[2], NumberStyles.Integer, Invariant, out direction) || Math.Abs(direction) > 1)
            {
                return Reply("XP2404 L");
            }

            _heightStopPosition = direction;
            return Reply("XP2404 A");
        }

        /// <summary>
        /// XP2401 1: the position sensor reading at the height stop driven to, 0 at neutral.
        /// </summary>
        private SicsReply ReadHeightStop(List<string> args)
        {
            if (args.Count != 1 || args[0] != "1")
            {
                return Reply("XP2401 L");
            }

            var position = _heightStopPosition > 0 ? Settings.UpperHeightStop : _heightStopPosition < 0 ? Settings.LowerHeightStop : 0m;
            return Reply(SicsLine.Format("XP2401", "A", new[] { "1", position.ToString("0.000", Invariant) }));
        }

        // The Quantos dosing unit: the pin of its head is device 6 of the position table XM0041
        // (its extent is in XM1092); the tag of the dosing head is the table XM0057 (reader 0,
        // parameter, type, value), parameter 3 its dose counter.
        private const string QuantosPinDevice = "6";
        private const string QuantosDoseCounter = "3";

        /// <summary>The test weight of the minimum weigh head (1000 mg), set down by its pin.</summary>
        private const decimal QuantosTestWeightGram = 1m;

        /// <summary>The dose of the powder test head (50 mg).</summary>
        private const decimal QuantosDoseGram = 0.05m;

        /// <summary>
        /// XM0041 6 with a position moves the pin of the Quantos head. At the end of its travel
        /// (its extent in XM1092) the pin sets the test weight down on the pan; moved back, it
        /// lifts the weight off again.
        /// </summary>
        private SicsReply MoveQuantosPin(List<string> args)
        {
            var target = decimal.Parse(args[1], NumberStyles.Float, Invariant);
            IndexedSetting extents;
            var extent = _tables.TryGetValue("XM1092", out extents) ? extents.Rows.FirstOrDefault(r => r[0] == args[0]) : null;
            var current = _tables["XM0041"].Rows.FirstOrDefault(r => r[0] == args[0]);
            if (extent != null && current != null)
            {
                var lowest = decimal.Parse(extent[2], NumberStyles.Float, Invariant);
                var wasDown = decimal.Parse(current[1], NumberStyles.Float, Invariant) >= lowest;
                if (wasDown != target >= lowest)
                {
                    _load += wasDown ? -QuantosTestWeightGram : QuantosTestWeightGram;
                    _settlingLeft = Settings.SettlingReadings;
                }
            }

            return Indexed(_tables["XM0041"], args);
        }

        /// <summary>
        /// XM0059 doses powder into the vial on the pan, as often as its last argument says: each
        /// dose of the head adds its 50 mg to the load, counts up the dose counter of the head's
        /// tag and answers a "B" line with the weight the balance measured for it (net reading
        /// after less before), its unit and the dosing time in seconds (a simulated dose takes
        /// none); "A" closes.
        /// </summary>
        private SicsReply DosePowder(List<string> args)
        {
            int doses = args.Count > 0 ? int.Parse(args[args.Count - 1], Invariant) : 1;
            IndexedSetting tag;
            var counter = _tables.TryGetValue("XM0057", out tag) ? tag.Rows.FirstOrDefault(r => r[0] == "0" && r[1] == QuantosDoseCounter) : null;
            var lines = new List<string>();
            for (int i = 0; i < doses; i++)
            {
                var before = Math.Round(RawGross - _zeroPoint - _tare, Settings.Decimals);
                _load += QuantosDoseGram;
                var after = Math.Round(RawGross - _zeroPoint - _tare, Settings.Decimals);
                if (counter != null)
                {
                    counter[counter.Length - 1] = (int.Parse(counter[counter.Length - 1], Invariant) + 1).ToString(Invariant);
                }

                lines.Add(SicsLine.Format("XM0059", "B", new[] { Format(after - before), "g", "0" }));
            }

            lines.Add(SicsLine.Format("XM0059", "A"));
            return new SicsReply(lines);
        }

        /// <summary>
        /// XM1073 lists the calibrations or writes one (10 values; id 0 gets the next id).
        /// </summary>
        private SicsReply Calibration(List<string> args)
        {
            if (args.Count == 0)
            {
                return ListReply("XM1073", _calibrations);
            }

            if (args.Count != 10)
            {
                return Reply("XM1073 L");
            }

            var row = args.ToArray();
            if (row[0] == "0")
            {
                row[0] = (_calibrations.Select(c => ulong.Parse(c[0], Invariant)).DefaultIfEmpty(0UL).Max() + 1).ToString(Invariant);
            }

            _calibrations.RemoveAll(c => c[0] == row[0]);
            _calibrations.Add(row);
            return Reply("XM1073 A");
        }

        private string[] AdjustmentRecord(int group, int type, int trigger, decimal referenceGram, decimal deviation)
        {
            var now = DateTime.Now;
            return new[]
            {
                group.ToString(Invariant), type.ToString(Invariant), trigger.ToString(Invariant),
                now.Year.ToString(Invariant), now.Month.ToString(Invariant), now.Day.ToString(Invariant),
                now.Hour.ToString(Invariant), now.Minute.ToString(Invariant), now.Second.ToString(Invariant),
                Settings.Temperature.ToString(Invariant), Settings.Temperature.ToString(Invariant),
                (referenceGram * 1000).ToString(Invariant), deviation.ToString(Invariant),
                _settings["M01"][0], _settings["M02"][0], _settings["M29"][0], _settings["M03"][0],
                "0", "0", GetSetting("XM1013")[0], _settings["I28"][0] == "0" ? "1" : "2"
            };
        }

        private SicsReply ApplyBuiltInWeights(List<string> args)
        {
            if (args.Count == 0)
            {
                return Reply(SicsLine.Format("XP0328", "A", new[] { _appliedWeights.ToString(Invariant) }));
            }

            int position = int.Parse(args[0], Invariant);
            int count = position == 3 ? Settings.BuiltInWeights : position;
            if (position < 0 || position > 3 || count > Settings.BuiltInWeights)
            {
                return Reply("XP0328 L");
            }

            if (count != _appliedWeights)
            {
                _weightMovements++;
                _settlingLeft = Settings.SettlingReadings;
            }

            _appliedWeights = count;
            return Reply("XP0328 A");
        }

        /// <summary>
        /// The last service date of the AX/MX/UMX balances (day, month, year; 0 0 0 until one is
        /// written), read and written like a setting.
        /// </summary>
        private SicsReply LastServiceDateAxMxUmx(string code, List<string> args)
        {
            if (args.Count > 0)
            {
                _settings[code] = args.ToArray();
                return Reply(SicsLine.Format(code, "A"));
            }

            string[] date;
            return Reply(SicsLine.Format(code, "A", _settings.TryGetValue(code, out date) ? date : new[] { "0", "0", "0" }));
        }

        private SicsReply Power(List<string> args)
        {
            if (args.Count == 0)
            {
                return Reply(SicsLine.Format("PWR", "A", new[] { _poweredOn ? "1" : "0" }));
            }

            bool on = args[0] == "1";
            bool switchedOn = on && !_poweredOn;
            _poweredOn = on;
            return switchedOn ? Reply("PWR A", Identification()) : Reply("PWR A");
        }

        /// <summary>
        /// XU0000, XP0000 and XM0000 with the code of a protected command set (e.g. XP0000 4712
        /// before XP0314, XM0000 4713 before the service dates) open that set.
        /// </summary>
        private SicsReply Unlock(string code, List<string> args)
        {
            if (args.Count != 1)
            {
                return Reply(SicsLine.Format(code, "L"));
            }

            if (Settings.RefusesUnlock)
            {
                return Reply(SicsLine.Format(code, "I"));
            }

            _unlockedCommandSets.Add(int.Parse(args[0], Invariant));
            return Reply(SicsLine.Format(code, "A"));
        }

        private SicsReply Restarted(string code)
        {
            _tare = 0;
            _settlingLeft = Settings.SettlingReadings;
            return Reply(SicsLine.Format(code, "A"), Identification());
        }

        private string Identification()
        {
            return SicsLine.Format("I4", "A", new[] { Settings.SerialNumber });
        }

        private SicsReply ComponentList(List<string> args)
        {
            int argument;
            if (args.Count != 1 || !int.TryParse(args[0], out argument))
            {
                return Reply("I14 L");
            }

            var components = Components();
            var lines = new List<string>();
            for (int i = 0; i < components.Count; i++)
            {
                var c = components[i];
                string value;
                switch (argument)
                {
                    case 0: value = c.Name; break;
                    case 1: value = c.Model; break;
                    case 2: value = c.Model; break;
                    case 3: value = c.SoftwareVersion; break;
                    case 4: value = c.SerialNumber; break;
                    case 5: value = c.Tdnr; break;
                    default: return Reply("I14 L");
                }

                lines.Add(SicsLine.Format("I14", i == components.Count - 1 ? "A" : "B", new[] { args[0], (i + 1).ToString(Invariant), value }));
            }

            return new SicsReply(lines);
        }

        private List<Component> Components()
        {
            if (!Settings.Modular)
            {
                return new List<Component> { new Component("Balance", Settings.Model, Settings.SoftwareVersion, Settings.SerialNumber, Settings.Tdnr) };
            }

            return new List<Component>
            {
                new Component("Bridge", _settings["XP0301"][0], Settings.SoftwareVersion, Settings.SerialNumber, _settings["XP0303"][0]),
                new Component("Terminal", Settings.TerminalModel ?? Settings.Model, Settings.SoftwareVersion, Settings.TerminalSerialNumber ?? "T" + Settings.SerialNumber, Settings.Tdnr + ".1")
            };
        }

        private SicsReply ToleranceProfile(List<string> args)
        {
            if (args.Count == 0)
            {
                return ListReply("XM1071", _toleranceProfiles);
            }

            if (args.Count != 10)
            {
                return Reply("XM1071 L");
            }

            var row = args.ToArray();
            if (row[0] == "0")
            {
                row[0] = (_toleranceProfiles.Select(p => ulong.Parse(p[0], Invariant)).DefaultIfEmpty(0UL).Max() + 1).ToString(Invariant);
            }

            if (row[3] == "1")
            {
                // Only one profile is the default.
                foreach (var profile in _toleranceProfiles)
                {
                    profile[3] = "0";
                }
            }

            _toleranceProfiles.RemoveAll(p => p[0] == row[0]);
            _toleranceProfiles.Add(row);
            return Reply("XM1071 A");
        }

        private SicsReply MinWeighEntry(List<string> args)
        {
            if (args.Count == 0)
            {
                return ListReply("XM1075", _minWeighEntries);
            }

            if (args.Count != 11 || !_toleranceProfiles.Any(p => p[0] == args[0]))
            {
                return Reply("XM1075 L");
            }

            _minWeighEntries.RemoveAll(e => e[0] == args[0] && e[1] == args[1]);
            _minWeighEntries.Add(args.ToArray());
            return Reply("XM1075 A");
        }

        private SicsReply Delete(string code, List<string[]> rows, List<string> keys, int keyCount)
        {
            if (keys.Count != keyCount || rows.RemoveAll(r => r.Take(keyCount).SequenceEqual(keys)) == 0)
            {
                return Reply(SicsLine.Format(code, "L"));
            }

            return Reply(SicsLine.Format(code, "A"));
        }

        // The dryer unit of a moisture analyzer (part 026). The heater follows XM0028 ("1 target 0"
        // heats towards the target, "0" stops): every HA24 reading finds it one degree nearer the
        // target, or nearer the ambient temperature when it is off, and its running time adds to
        // the heater hours of XM1061. The fan runs at the speed of XM1038 ("1 speed"). XP0163 reads
        // what is mounted on the temperature kit contacts. XP0243 resets the temperature
        // calibration points one index at a time; an index past the last is a syntax error.
        private decimal? _heaterTarget;
        private decimal? _heaterTemperature;
        private decimal? _contactsTemperature;
        private DateTime? _heaterOnAt;
        private TimeSpan _heaterOperating = TimeSpan.FromMinutes(754);
        private DateTime _heaterSince = DateTime.Today.AddDays(-90);
        private int _doorCycles = 321;
        private DateTime _doorCyclesSince = DateTime.Today.AddDays(-90);
        private int _fanSpeed;
        private bool _parameterControl = true;
        private readonly List<int> _resetTemperatureCalibrationPoints = new List<int>();

        /// <summary>The heater target of XM0028; null while the heater is off.</summary>
        public decimal? HeaterTarget
        {
            get { lock (_sync) return _heaterTarget; }
        }

        /// <summary>The heating unit temperature as the last HA24 read it.</summary>
        public decimal HeaterTemperature
        {
            get { lock (_sync) return _heaterTemperature ?? Settings.Temperature; }
        }

        /// <summary>The fan speed of XM1038 (0 off, 1000 full power).</summary>
        public int FanSpeed
        {
            get { lock (_sync) return _fanSpeed; }
        }

        /// <summary>Whether the parameters control the dryer unit (XM1036 0 switches it off).</summary>
        public bool ParameterControl
        {
            get { lock (_sync) return _parameterControl; }
        }

        /// <summary>
        /// The reading of the temperature kit contacts: the ambient temperature with the kit
        /// mounted (the default), about 130.45 with the reference resistor, above 210 with none.
        /// </summary>
        public decimal ContactsTemperature
        {
            get { lock (_sync) return _contactsTemperature ?? Settings.Temperature; }
            set { lock (_sync) _contactsTemperature = value; }
        }

        /// <summary>The number of temperature calibration points (XP0243 indexes).</summary>
        public int TemperatureCalibrationPoints { get; set; } = 3;

        /// <summary>The temperature calibration points reset with XP0243, in order.</summary>
        public IReadOnlyList<int> ResetTemperatureCalibrationPoints
        {
            get { lock (_sync) return _resetTemperatureCalibrationPoints.ToList(); }
        }

        private SicsReply DryerUnit(string code, List<string> args)
        {
            var now = DateTime.Now;
            switch (code)
            {
                case "HA24":
                    var temperature = _heaterTemperature ?? Settings.Temperature;
                    var goal = _heaterTarget ?? Settings.Temperature;
                    temperature = temperature < goal ? Math.Min(goal, temperature + 1) : Math.Max(goal, temperature - 1);
                    _heaterTemperature = temperature;
                    return Reply(SicsLine.Format(code, "A", new[] { temperature.ToString("0.0", Invariant) }));
                case "XM0028":
                    if (args.Count == 3 && args[0] == "1")
                    {
                        var target = decimal.Parse(args[1], NumberStyles.Number, Invariant);
                        if (target < 0 || target > 230)
                        {
                            return Reply(SicsLine.Format(code, "L"));
                        }

                        _heaterOnAt = _heaterOnAt ?? now;
                        _heaterTarget = target;
                    }
                    else if (args.Count == 1 && args[0] == "0")
                    {
                        if (_heaterOnAt != null)
                        {
                            _heaterOperating += now - _heaterOnAt.Value;
                        }

                        _heaterOnAt = null;
                        _heaterTarget = null;
                    }
                    else
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    return Reply(SicsLine.Format(code, "A"));
                case "XM1036":
                    if (args.Count != 1 || (args[0] != "0" && args[0] != "1"))
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    _parameterControl = args[0] == "1";
                    return Reply(SicsLine.Format(code, "A"));
                case "XM1038":
                    int speed;
                    if (args.Count != 2 || args[0] != "1" || !int.TryParse(args[1], NumberStyles.Integer, Invariant, out speed) || speed < 0 || speed > 1000)
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    _fanSpeed = speed;
                    return Reply(SicsLine.Format(code, "A"));
                case "XM1042":
                    if (args.Count > 0)
                    {
                        _doorCycles = 0;
                        _doorCyclesSince = now.Date;
                        return Reply(SicsLine.Format(code, "A"));
                    }

                    return Reply(SicsLine.Format(code, "A", new[] { _doorCycles.ToString(Invariant) }.Concat(DateFields(_doorCyclesSince))));
                case "XM1061":
                    if (args.Count > 0)
                    {
                        _heaterOperating = TimeSpan.Zero;
                        _heaterOnAt = _heaterOnAt == null ? (DateTime?)null : now;
                        _heaterSince = now.Date;
                        return Reply(SicsLine.Format(code, "A"));
                    }

                    var operating = _heaterOperating + (_heaterOnAt == null ? TimeSpan.Zero : now - _heaterOnAt.Value);
                    return Reply(SicsLine.Format(code, "A", new[] { ((int)operating.TotalHours).ToString(Invariant), operating.Minutes.ToString(Invariant) }.Concat(DateFields(_heaterSince))));
                case "XP0163":
                    return Reply(SicsLine.Format(code, "A", new[] { (_contactsTemperature ?? Settings.Temperature).ToString("0.00", Invariant) }));
                default:
                    // XP0243 index value: the point is set to its default value.
                    int index;
                    if (args.Count != 2 || !int.TryParse(args[0], NumberStyles.Integer, Invariant, out index) || index < 0 || index >= TemperatureCalibrationPoints)
                    {
                        return Reply("ES");
                    }

                    _resetTemperatureCalibrationPoints.Add(index);
                    return Reply(SicsLine.Format(code, "A"));
            }
        }

        private static IEnumerable<string> DateFields(DateTime date)
        {
            return new[] { date.Day.ToString("00", Invariant), date.Month.ToString("00", Invariant), date.Year.ToString(Invariant) };
        }

        private bool TryCounter(string code, List<string> args, out SicsReply reply)
        {
            reply = null;
            var now = DateTime.Now;
            string[] values;
            switch (code)
            {
                case "XM1040":
                    if (args.Count > 0) _weighings = 0;
                    values = new[] { _weighings.ToString(Invariant) };
                    break;
                case "XM1041":
                    if (args.Count > 0) _loadWeighed = 0;
                    values = new[] { (_loadWeighed / 1000).ToString("0.000", Invariant), "kg" };
                    break;
                case "XM1043":
                    if (args.Count > 0) _keyPresses = 0;
                    values = new[] { _keyPresses.ToString(Invariant) };
                    break;
                case "XM1044":
                    if (args.Count > 0) _weightMovements = 0;
                    values = new[] { _weightMovements.ToString(Invariant) };
                    break;
                case "XM1045":
                    if (args.Count > 0) _operatingSince = now;
                    values = DaysHours(now - _operatingSince);
                    break;
                case "XM1046":
                    if (args.Count > 0) _lastService = now;
                    values = new[] { ((long)(now - _lastService).TotalHours).ToString(Invariant) };
                    break;
                case "XM1047":
                    if (args.Count > 0) _backlightSince = now;
                    values = DaysHours(now - _backlightSince);
                    break;
                case "XM1048":
                    var upTime = now - _poweredUpAt;
                    values = new[] { upTime.Days, upTime.Hours, upTime.Minutes, upTime.Seconds }.Select(v => v.ToString(Invariant)).ToArray();
                    break;
                case "XM1049":
                    if (args.Count > 0)
                    {
                        _applicationActivations = 0;
                        reply = Reply("XM1049 A");
                        return true;
                    }

                    reply = Reply(SicsLine.Format(code, "A", new[] { "0", "Weighing", _applicationActivations.ToString(Invariant) }));
                    return true;
                default:
                    return false;
            }

            reply = args.Count > 0 ? Reply(SicsLine.Format(code, "A")) : Reply(SicsLine.Format(code, "A", values));
            return true;
        }

        private static string[] DaysHours(TimeSpan span)
        {
            return new[] { span.Days.ToString(Invariant), span.Hours.ToString(Invariant) };
        }

        /// <summary>
        /// Reads all rows (no argument), the rows under the given keys (fewer arguments than keys),
        /// one row (all keys) or writes a row (keys and values).
        /// </summary>
        private SicsReply Indexed(IndexedSetting table, List<string> args)
        {
            if (args.Count > table.KeyCount)
            {
                var keys = args.Take(table.KeyCount).ToList();
                table.Rows.RemoveAll(r => r.Take(table.KeyCount).SequenceEqual(keys));
                table.Rows.Add(args.ToArray());
                table.Rows.Sort(CompareRows);
                return Reply(SicsLine.Format(table.Code, "A"));
            }

            var rows = table.Rows.Where(r => r.Take(args.Count).SequenceEqual(args)).ToList();
            if (rows.Count == 0)
            {
                return Reply(SicsLine.Format(table.Code, "L"));
            }

            return new SicsReply(rows.Select((r, i) => SicsLine.Format(table.Code, i == rows.Count - 1 ? "A" : "B", r)));
        }

        private static int CompareRows(string[] a, string[] b)
        {
            for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                int x, y;
                int result = int.TryParse(a[i], out x) && int.TryParse(b[i], out y) ? x.CompareTo(y) : string.CompareOrdinal(a[i], b[i]);
                if (result != 0)
                {
                    return result;
                }
            }

            return a.Length.CompareTo(b.Length);
        }

        /// <summary>
        /// A list: one "B" line per row and a closing "A" line without values.
        /// </summary>
        private static SicsReply ListReply(string code, List<string[]> rows)
        {
            var lines = rows.Select(r => SicsLine.Format(code, "B", r)).ToList();
            lines.Add(SicsLine.Format(code, "A"));
            return new SicsReply(lines);
        }

        private static string DateText(IList<string> dayMonthYear)
        {
            return dayMonthYear[0].PadLeft(2, '0') + "." + dayMonthYear[1].PadLeft(2, '0') + "." + dayMonthYear[2];
        }

        private string Format(decimal value)
        {
            return value.ToString("F" + Settings.Decimals, Invariant);
        }

        /// <summary>
        /// The parameter commands a Hoover run reads: one line per command (index and code), the
        /// last one "A".
        /// </summary>
        private SicsReply HooverParameterList()
        {
            var codes = new[] { "XP0126", "XP0304", "XP0327", "XP0400", "XP0600" };
            return new SicsReply(codes.Select((c, i) => SicsLine.Format("XP0000", i == codes.Length - 1 ? "A" : "B", new[] { (i + 1).ToString(Invariant), "\"" + c + "\"" })));
        }

        /// <summary>
        /// The Hoover stream parameters: frequency, ramp length, ramps to sum, scale factor, sample
        /// period in seconds and the channels (bit set).
        /// </summary>
        private static string[] HooverParameters()
        {
            return new[] { "1000", "2", "4", "1", "0.1", "7" };
        }

        /// <summary>
        /// Starts the Hoover stream of the channels (bit set): the acknowledgement and then a block
        /// of 20 raw frames of the current reading. A frame is a sequence byte, three bytes per
        /// channel and a check byte that makes the frame's byte sum 0 modulo 256. The line server
        /// sends 7-bit text, so every byte is kept below 0x80.
        /// </summary>
        private SicsReply HooverStream(string code, List<string> args)
        {
            int channels = args.Count > 0 ? int.Parse(args[0], Invariant) : 7;
            int channelCount = Enumerable.Range(0, 8).Count(bit => (channels & (1 << bit)) != 0);
            var frames = new StringBuilder();
            for (int frame = 0; frame < 20; frame++)
            {
                long reading = (long)Math.Abs(RawGross * 1000m) + frame;
                var bytes = new List<int> { 0 };
                for (int channel = 0; channel < channelCount; channel++)
                {
                    long value = channel == 0 ? reading : (long)(Settings.Temperature * 100m) + channel;
                    bytes.Add(0x20 + (int)((value >> 12) & 0x3F));
                    bytes.Add(0x20 + (int)((value >> 6) & 0x3F));
                    bytes.Add(0x20 + (int)(value & 0x3F));
                }

                int sum = bytes.Sum();
                if (sum % 0x100 == 1)
                {
                    bytes[1]++;
                    sum++;
                }

                // The sequence byte is chosen so that the check byte stays below 0x80.
                int sequence = Enumerable.Range(0, 0x80).First(b => (0x100 - (sum + b) % 0x100) % 0x100 < 0x80);
                bytes[0] = sequence;
                bytes.Add((0x100 - (sum + sequence) % 0x100) % 0x100);
                foreach (var b in bytes)
                {
                    frames.Append((char)b);
                }
            }

            return Reply(SicsLine.Format(code, "A"), frames.ToString());
        }

        /// <summary>
        /// Firmware update: XP3100 (XP command set unlocked) enters the boot monitor, XP3101 reads
        /// the hardware id (setting "XP3101", else "HW-" and the model), XP3102 "line" takes one
        /// line of the firmware in the boot monitor, XP3103 starts the received firmware; its
        /// lines then stand in the setting "XP3102".
        /// </summary>
        private SicsReply BootMonitor(string code, List<string> args)
        {
            string[] value;
            bool inBootMonitor = _settings.TryGetValue("XP3100", out value) && value[0] == "1";
            switch (code)
            {
                case "XP3100":
                    if (!_unlockedCommandSets.Contains(2))
                    {
                        return Reply(SicsLine.Format(code, "I"));
                    }

                    _settings["XP3100"] = new[] { "1" };
                    _settings["XP3102"] = new string[0];
                    return Reply(SicsLine.Format(code, "A"));
                case "XP3101":
                    return Reply(SicsLine.Format(code, "A", new[] { _settings.TryGetValue("XP3101", out value) ? value[0] : "HW-" + Settings.Model }));
                case "XP3102":
                    if (!inBootMonitor || args.Count != 1)
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    _settings["XP3102"] = _settings["XP3102"].Concat(args).ToArray();
                    return Reply(SicsLine.Format(code, "A"));
                default:
                    if (!inBootMonitor)
                    {
                        return Reply(SicsLine.Format(code, "L"));
                    }

                    _settings["XP3100"] = new[] { "0" };
                    return Reply(SicsLine.Format(code, "A"));
            }
        }

        // The change history (XU0004): every write of a plain setting, with the change number, the
        // date and time, the setting and the user (the service technician of XM1013; id "SICS",
        // the interface the change came over).
        private readonly List<string[]> _changes = new List<string[]>();

        // The factory firmware was installed when the balance went into operation.
        private readonly DateTime _firmwareInstalledAt = DateTime.Now.AddHours(-1000);

        private SicsReply ChangeSetting(string code, List<string> args)
        {
            var now = DateTime.Now;
            _settings[code] = args.ToArray();
            _changes.Add(new[]
            {
                (_changes.Count + 1).ToString(Invariant), now.ToString("dd.MM.yyyy", Invariant), now.ToString("HH:mm:ss", Invariant),
                code, GetSetting("XM1013")?[0] ?? string.Empty, "SICS"
            });
            return Reply(SicsLine.Format(code, "A"));
        }

        /// <summary>
        /// XU0005: the firmware of each component (I14) with the date and time it was installed,
        /// as "XU0005 B number date time component model version".
        /// </summary>
        private SicsReply FirmwareHistory(string code)
        {
            var rows = Components().Select((c, i) => new[]
            {
                (i + 1).ToString(Invariant), _firmwareInstalledAt.ToString("dd.MM.yyyy", Invariant), _firmwareInstalledAt.ToString("HH:mm:ss", Invariant),
                c.Name, c.Model, c.SoftwareVersion
            }).ToList();
            return ListReply(code, rows);
        }

        private static SicsReply Reply(params string[] lines)
        {
            return new SicsReply(lines);
        }

        private class Component
        {
            public Component(string name, string model, string softwareVersion, string serialNumber, string tdnr)
            {
                Name = name;
                Model = model;
                SoftwareVersion = softwareVersion;
                SerialNumber = serialNumber;
                Tdnr = tdnr;
            }

            public string Name { get; }
            public string Model { get; }
            public string SoftwareVersion { get; }
            public string SerialNumber { get; }
            public string Tdnr { get; }
        }
    }
}
