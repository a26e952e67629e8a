// Stand-in for the Ql3 pump module (the pressure pump peripheral that part 009 drives over the SICS
// text interface). It answers the commands the program sends from its own simulated pressure
// system: set pressure (XM0045), start/stop pump (XM0046), actual pressure (XM0047), system status
// (XM0049), identification (I2, I3, I4, I11), command-set unlock (XU0000), serial number write
// (XP0304) and restart (XP0400). The pressure follows the set point at the rate given with XM0045
// while the pump runs, falls through the open valve when it is stopped, and loses LeakRate through
// a leak. Unknown commands get "ES".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Ql3Pump
{
    /// <summary>
    /// The answer of the pump to one command line.
    /// </summary>
    public class Ql3PumpReply
    {
        public Ql3PumpReply(IEnumerable<string> lines, bool closeConnection = false)
        {
            Lines = lines.ToList();
            CloseConnection = closeConnection;
        }

        public IReadOnlyList<string> Lines { get; }

        /// <summary>The pump restarts and drops the connection after the reply.</summary>
        public bool CloseConnection { get; }
    }

    /// <summary>
    /// A simulated Ql3 pump module. Tests read its <see cref="Pressure"/> and <see cref="Status"/>,
    /// change its <see cref="LeakRate"/> and read what it was asked (<see cref="ReceivedCommands"/>);
    /// <see cref="Ql3PumpServer"/> makes it reachable over TCP.
    /// </summary>
    public class SimulatedQl3Pump
    {
        /// <summary>System status: no fault.</summary>
        public const int StatusOk = 0;

        /// <summary>System status: the pressure does not hold (leakage).</summary>
        public const int StatusLeakage = 2;

        /// <summary>System status: the pressure went above the maximum.</summary>
        public const int StatusOverpressure = 3;

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly object _sync = new object();
        private readonly List<string> _receivedCommands = new List<string>();
        private readonly HashSet<int> _unlockedCommandSets = new HashSet<int>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        private double _lastUpdate;
        private decimal _pressure;
        private decimal _setPoint;
        private decimal _rate;
        private bool _running;
        private int _status;
        private string _serialNumber;
        private decimal _leakRate;

        public SimulatedQl3Pump(Ql3PumpSettings settings = null)
        {
            Settings = settings ?? new Ql3PumpSettings();
            _serialNumber = Settings.SerialNumber;
            _leakRate = Settings.LeakRate;
        }

        public Ql3PumpSettings Settings { get; }

        /// <summary>
        /// The pressure in bar now.
        /// </summary>
        public decimal Pressure
        {
            get { lock (_sync) { Advance(); return _pressure; } }
        }

        /// <summary>
        /// The system status now (see the Status constants).
        /// </summary>
        public int Status
        {
            get { lock (_sync) { Advance(); return _status; } }
        }

        /// <summary>
        /// Whether the pump runs.
        /// </summary>
        public bool IsRunning
        {
            get { lock (_sync) { Advance(); return _running; } }
        }

        /// <summary>
        /// The pressure the pump builds up while it runs.
        /// </summary>
        public decimal SetPoint
        {
            get { lock (_sync) return _setPoint; }
        }

        public string SerialNumber
        {
            get { lock (_sync) return _serialNumber; }
        }

        /// <summary>
        /// Bar per second lost through a leak; changing it takes effect from now on.
        /// </summary>
        public decimal LeakRate
        {
            get { lock (_sync) return _leakRate; }
            set
            {
                lock (_sync)
                {
                    Advance();
                    _leakRate = value;
                }
            }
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
        public Ql3PumpReply Handle(string line)
        {
            lock (_sync)
            {
                _receivedCommands.Add(line);
                Advance();
                var tokens = Tokenize(line);
                if (tokens.Count == 0)
                {
                    return Reply("ES");
                }

                var code = tokens[0];
                var args = tokens.Skip(1).ToList();
                try
                {
                    switch (code)
                    {
                        case "XM0045":
                            return SetPressure(args);
                        case "XM0046":
                            return StartStop(args);
                        case "XM0047":
                            return ChannelRead(code, args, _pressure.ToString("0.0000", Invariant));
                        case "XM0049":
                            return ChannelRead(code, args, _status.ToString(Invariant));
                        case "I2":
                            return Reply(code + " A " + Quote(Settings.InstrumentType));
                        case "I3":
                            return Reply(code + " A " + Quote(Settings.SoftwareVersion + " " + Settings.Tdnr));
                        case "I4":
                            return Reply(code + " A " + Quote(_serialNumber));
                        case "I11":
                            return Reply(code + " A " + Quote(Settings.Model));
                        case "XU0000":
                            if (args.Count != 1)
                            {
                                return Reply("XU0000 L");
                            }

                            _unlockedCommandSets.Add(int.Parse(args[0], Invariant));
                            return Reply("XU0000 A");
                        case "XP0304":
                            return WriteSerialNumber(args);
                        case "XP0400":
                            return Restart();
                        default:
                            return Reply("ES");
                    }
                }
                catch (FormatException)
                {
                    return Reply(code + " L");
                }
                catch (OverflowException)
                {
                    return Reply(code + " L");
                }
            }
        }

        /// <summary>
        /// XM0045 channel rate pressure: the pump builds up the pressure at the rate (bar per second).
        /// </summary>
        private Ql3PumpReply SetPressure(List<string> args)
        {
            if (args.Count != 3 || args[0] != "0")
            {
                return Reply("XM0045 L");
            }

            var rate = decimal.Parse(args[1], NumberStyles.Float, Invariant);
            var setPoint = decimal.Parse(args[2], NumberStyles.Float, Invariant);
            if (rate <= 0 || setPoint < 0)
            {
                return Reply("XM0045 L");
            }

            _rate = rate;
            _setPoint = setPoint;
            return Reply("XM0045 A");
        }

        /// <summary>
        /// XM0046 channel 1|0: starts the pump, or stops it and opens the valve. Starting clears an
        /// earlier fault.
        /// </summary>
        private Ql3PumpReply StartStop(List<string> args)
        {
            if (args.Count != 2 || args[0] != "0" || (args[1] != "0" && args[1] != "1"))
            {
                return Reply("XM0046 L");
            }

            _running = args[1] == "1";
            if (_running)
            {
                _status = StatusOk;
            }

            return Reply("XM0046 A");
        }

        private Ql3PumpReply ChannelRead(string code, List<string> args, string value)
        {
            if (args.Count != 1 || args[0] != "0")
            {
                return Reply(code + " L");
            }

            return Reply(code + " A 0 " + value);
        }

        private Ql3PumpReply WriteSerialNumber(List<string> args)
        {
            if (!_unlockedCommandSets.Contains(1))
            {
                return Reply("XP0304 L");
            }

            if (args.Count != 1 || args[0].Length == 0 || args[0].Length > 12)
            {
                return Reply("XP0304 L");
            }

            _serialNumber = args[0];
            return Reply("XP0304 A");
        }

        /// <summary>
        /// Acknowledges, then restarts: the pump stops, the valve opens and the connection drops.
        /// </summary>
        private Ql3PumpReply Restart()
        {
            _running = false;
            _status = StatusOk;
            _unlockedCommandSets.Clear();
            return new Ql3PumpReply(new[] { "XP0400 A" }, true);
        }

        /// <summary>
        /// Moves the pressure on to now. A running pump follows its set point at its rate, less the
        /// leak; a stopped pump releases through the valve. Above MaxPressure the pump reports
        /// overpressure and stops; holding a set point against a leak above LeakageLimit reports
        /// leakage.
        /// </summary>
        private void Advance()
        {
            var now = _clock.Elapsed.TotalSeconds * Settings.TimeFactor;
            var elapsed = (decimal)(now - _lastUpdate);
            _lastUpdate = now;

            // Steps of at most 0.1 s, so a limit crossed during a long pause takes effect in time.
            while (elapsed > 0)
            {
                var seconds = Math.Min(elapsed, 0.1m);
                elapsed -= seconds;
                Step(seconds);
            }
        }

        private void Step(decimal seconds)
        {
            if (_running)
            {
                var pumped = _pressure + (_rate - _leakRate) * seconds;
                if (_pressure <= _setPoint)
                {
                    _pressure = Math.Min(pumped, _setPoint);
                }
                else
                {
                    _pressure = Math.Max(_pressure - Settings.ReleaseRate * seconds, _setPoint);
                }

                if (_pressure > Settings.MaxPressure)
                {
                    _status = StatusOverpressure;
                    _running = false;
                }
                else if (_leakRate > Settings.LeakageLimit && (_pressure >= _setPoint || _leakRate >= _rate))
                {
                    _status = StatusLeakage;
                }
            }
            else
            {
                _pressure = Math.Max(0m, _pressure - (Settings.ReleaseRate + _leakRate) * seconds);
            }

            if (_pressure < 0m)
            {
                _pressure = 0m;
            }
        }

        private static Ql3PumpReply Reply(params string[] lines)
        {
            return new Ql3PumpReply(lines);
        }

        private static string Quote(string text)
        {
            return "\"" + text + "\"";
        }

        /// <summary>
        /// Splits a SICS line into tokens; a quoted string is one token without its quotes.
        /// </summary>
        private static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            int i = 0;
            while (line != null && i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }

                var token = new StringBuilder();
                if (line[i] == '"')
                {
                    i++;
                    while (i < line.Length && line[i] != '"')
                    {
                        token.Append(line[i++]);
                    }

                    i++;
                }
                else
                {
                    while (i < line.Length && !char.IsWhiteSpace(line[i]))
                    {
                        token.Append(line[i++]);
                    }
                }

                tokens.Add(token.ToString());
            }

            return tokens;
        }
    }
}
