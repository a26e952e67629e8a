// Stand-in for the methods of an Osmanthus UV/VIS instrument (a G5 instrument, see G5InstrumentSimulator): plugged
// in as the simulator's MethodRunner, it computes the result files of the methods the program runs on it from the
// instrument's identification and properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace G5Instrument
{
    /// <summary>
    /// The methods of a simulated Osmanthus instrument.
    /// </summary>
    public class OsmanthusMethodRunner
    {
        /// <summary>The method that exports the instrument's history file.</summary>
        public const string HistoryExportMethod = "SANUVEPEXHis";

        private readonly G5InstrumentSimulator _instrument;

        public OsmanthusMethodRunner(G5InstrumentSimulator instrument)
        {
            _instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
        }

        /// <summary>Makes this runner the instrument's method runner.</summary>
        public OsmanthusMethodRunner Attach()
        {
            _instrument.MethodRunner = Run;
            return this;
        }

        /// <summary>The result files of a method; a method the instrument does not know fails.</summary>
        public IDictionary<string, byte[]> Run(string method, string comment)
        {
            switch (method.Trim())
            {
                case HistoryExportMethod:
                    return ExportHistory(comment);
                default:
                    throw new NotSupportedException("The instrument has no method " + method + ".");
            }
        }

        /// <summary>
        /// The history file: the instrument's identification, then each property the instrument holds with its
        /// present value, one "name;value" line each. It is named after the instrument's serial number.
        /// </summary>
        private IDictionary<string, byte[]> ExportHistory(string comment)
        {
            var info = _instrument.Info;
            var serialNumber = info.Modules.Select(m => m.SerialNumber).FirstOrDefault() ?? "unknown";
            var history = new StringBuilder();
            history.AppendLine("Name;Value");
            history.AppendLine("Type;" + info.Type);
            history.AppendLine("SerialNumber;" + serialNumber);
            foreach (var module in info.Modules)
                history.AppendLine("Module " + module.Name + ";" + module.SoftwareVersion);
            foreach (var path in _instrument.PropertyPaths)
                history.AppendLine(path + ";" + Convert.ToString(_instrument.GetProperty(path), CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(comment))
                history.AppendLine("Comment;" + comment);
            return new Dictionary<string, byte[]> { { "History_" + serialNumber + ".csv", Encoding.UTF8.GetBytes(history.ToString()) } };
        }
    }
}
