// Stand-in for a laboratory balance with the SICS text interface (the balances the SICS client of
// part 018 talks to). It answers the SICS commands the program sends from its own simulated load,
// zero point, tare, built-in weights, adjustment history, counters and stored settings: weight (S,
// SI, SIU), zero (Z), tare (T, TA, TAC), identification (I2, I3, I4, I11, I14), internal adjustment
// (C3), mode switch (XP0600), restart (XP0400), command-set unlock (XU0000, XP0000, XM0000), serial
// number write (XP0304), tolerance profiles, min weigh data, histories and settings reads and writes.
// Unknown commands get "ES".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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
            _tables = Settings.FactoryTables.ToDictionary(t => t.Code, t => new IndexedSetting(t.Code, t.KeyCount, t.Rows.Select(r => r.ToArray()).ToArray()));
            _tables["XM0021"] = new IndexedSetting("XM0021", 1, Components().Select((c, i) => new[] { i.ToString(Invariant), c.Name, c.SoftwareVersion }).ToArray());
            _sensitivityErrorPpm = Settings.SensitivityErrorPpm;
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
                case "@":
                    _tare = 0;
                    return Reply(Identification());
                case "S":
                    _settlingLeft = 0;
                    return Reply(WeightLine("S", true));
                case "SI":
                    return Reply(WeightLine("S", NextReadingStable()));
                case "SIU":
                    return Reply(WeightLine("SIU", NextReadingStable()));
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
                case "I14":
                    return ComponentList(args);
                case "I85":
                    return ListReply("I85", _serviceRecords);
                case "C3":
                    return InternalAdjustment();
                case "XP0603":
                    return StandardAdjustment(args);
                case "M12":
                    return Reply("M12 A");
                case "PWR":
                    return Power(args);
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
                        // Inclinometer operations: 0 restart, 1 and 2 the two adjustment steps, 3
                        // advance, 4 and 5 light on/off. The status bits answer them: 1 level ok,
                        // 2 and 4 awaiting the off-centred and centred level indicator, 8 done.
                        int[] statusAfter = { 1, 2, 4, 8, 1, 1 };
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
        private decimal RawGross => (_load + _appliedWeights * Settings.BuiltInWeightMass) * (1 + _sensitivityErrorPpm / 1000000m);

        private string WeightLine(string code, bool stable)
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

            return code + (stable ? " S " : " D ") + Format(net).PadLeft(10) + " g";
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
            if (raw > Settings.Capacity * 0.02m)
            {
                return Reply("Z +");
            }

            if (raw < -Settings.Capacity * 0.02m)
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
                new Component("Bridge", Settings.Model + "-B", Settings.SoftwareVersion, Settings.SerialNumber, Settings.Tdnr),
                new Component("Terminal", Settings.Model + "-T", Settings.SoftwareVersion, "T" + Settings.SerialNumber, Settings.Tdnr + ".1")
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
