// Stand-in for the methods of a NineFocus multi-parameter meter (a G5 instrument, see G5InstrumentSimulator): plugged
// in as the simulator's MethodRunner, it answers the service methods the program runs on it (function tests,
// adjustments, calibrations, maintenance tests of the base unit and its modules). A method reads the import.xml the
// program pushed before starting it and measures the test points it names with the instrument's inputs; the result
// file is that record with the measured values, each point's status and the overall status.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ServiceInterface;

namespace G5Instrument
{
    /// <summary>
    /// The methods of a simulated NineFocus instrument.
    /// </summary>
    public class NineFocusMethodRunner
    {
        /// <summary>The file a method reads its settings from; each method consumes it.</summary>
        public const string ImportFile = "import.xml";

        private readonly G5InstrumentSimulator _instrument;

        public NineFocusMethodRunner(G5InstrumentSimulator instrument)
        {
            _instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
        }

        /// <summary>
        /// Relative reading error of the instrument's measuring inputs: a reference of value r reads as
        /// r * (1 + Deviation). 0 is an instrument in specification.
        /// </summary>
        public double Deviation { get; set; }

        /// <summary>The methods started so far, in order (the method codes).</summary>
        public List<string> MethodsRun { get; } = new List<string>();

        /// <summary>Makes this runner the instrument's method runner; results go to the workspace as the program reads them.</summary>
        public NineFocusMethodRunner Attach()
        {
            _instrument.MethodRunner = Run;
            _instrument.ResultFileSystem = DeviceFileSystem.WORKSPACE;
            // The program maps every method state but Running and Finished to a cancelled run.
            _instrument.ReportsPreparing = false;
            return this;
        }

        /// <summary>The result file of a method: "Result_&lt;method&gt;.xml".</summary>
        public IDictionary<string, byte[]> Run(string method, string comment)
        {
            var code = method.Trim();
            if (code.Length == 0 || !code.StartsWith("SpH", StringComparison.Ordinal))
                throw new NotSupportedException("The instrument has no method " + method + ".");
            lock (MethodsRun)
                MethodsRun.Add(code);

            var import = TakeImport();
            var result = import != null ? Measure(import, code) : SelfTest(code);
            return new Dictionary<string, byte[]> { { "Result_" + code + ".xml", Encoding.UTF8.GetBytes(result.ToString()) } };
        }

        /// <summary>
        /// The import the program pushed last, on whichever file system it went to; a method consumes it, so a
        /// later method without an import does not read it again.
        /// </summary>
        private XDocument TakeImport()
        {
            foreach (DeviceFileSystem fileSystem in Enum.GetValues(typeof(DeviceFileSystem)))
            {
                var data = _instrument.GetFile(fileSystem, ImportFile);
                if (data == null || data.Length == 0)
                    continue;
                _instrument.PutFile(fileSystem, ImportFile, new byte[0]);
                return XDocument.Parse(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
            }
            return null;
        }

        /// <summary>
        /// Measures every test point of the import: the reference of a point is the certified value of the kit
        /// resistor with the point's nominal value (else the nominal value); a point passes when the reading is within
        /// 0.5 % (conductivity) or 0.1 (mV, °C) of its reference. Without test points (adjustments, channel
        /// tests) the method passes when the module or channel it names is connected and the inputs are within 5 %.
        /// </summary>
        private XDocument Measure(XDocument import, string code)
        {
            var result = new XDocument(import);
            var record = result.Descendants("record").First();
            var certified = result.Descendants("record")
                .Where(r => (string)r.Attribute("type") == "ToolBoxValues")
                .Select(r => new { Nominal = Number(Param(r, "nominal_value")), Certified = Number(Param(r, "certified_value")) })
                .Where(v => v.Nominal.HasValue && v.Certified.HasValue)
                .ToList();

            var points = result.Descendants("record")
                .Where(r => ((string)r.Attribute("type") ?? string.Empty).EndsWith("Parameters", StringComparison.Ordinal) && Param(r, "nominal_value") != null)
                .ToList();
            bool passed;
            if (points.Count > 0)
            {
                passed = true;
                foreach (var point in points)
                {
                    var nominal = Number(Param(point, "nominal_value")) ?? 0;
                    var reference = certified.Where(c => c.Nominal == nominal).Select(c => c.Certified).FirstOrDefault() ?? nominal;
                    var reading = reference * (1 + Deviation);
                    var relative = ((string)point.Attribute("type")).Contains("Cond") || ((string)point.Attribute("type")).Contains("Res");
                    var pointPassed = relative ? Math.Abs(reading - reference) <= 0.005 * Math.Abs(reference) : Math.Abs(reading - reference) <= 0.1;
                    passed &= pointPassed;
                    SetStatus(Param(point, "test"), pointPassed);
                    Param(point, "measured_values")?.Add(TestPoint(result, point, reference, reading));
                }
            }
            else
            {
                passed = Math.Abs(Deviation) <= 0.05 && NamedModuleIsConnected(result) && NamedChannelIsConnected(result, code);
            }

            SetValue(record, "method_id", code);
            SetStatus(Param(record, "overall_status"), passed);
            SetValue(record, "finished_date_time", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture));
            return result;
        }

        /// <summary>
        /// The test point the instrument writes into a point's measured values: a record named after the point's
        /// parameters record (LarsCondFunctionalTestParameters gives LarsFunctionalTestCondTestPoint,
        /// LarsCalibrationResParameters gives LarsCalibrationResTestPoint) with the reference it measured (the
        /// voltmeter reading of a mV point; of a temperature point also the kit resistor it measured) and its
        /// reading, both in the point's unit.
        /// </summary>
        private static XElement TestPoint(XDocument result, XElement point, double reference, double reading)
        {
            var middle = ((string)point.Attribute("type")).Substring(4);
            middle = middle.Substring(0, middle.Length - "Parameters".Length);
            var type = middle.Contains("FunctionalTest") ? "LarsFunctionalTest" + middle.Replace("FunctionalTest", "") + "TestPoint" : "Lars" + middle + "TestPoint";
            var unit = Param(point, "nominal_value_unit");
            XElement Value(string name, double value) => new XElement("param", new XAttribute("name", name), new XAttribute("type", "decfloat"), Text(value));
            XElement Unit(string name) => unit == null ? null : new XElement("param", new XAttribute("name", name), unit.Attributes().Where(a => a.Name != "name"), unit.Value);
            object[] certified;
            if (type == "LarsFunctionalTestTempTestPoint")
            {
                // The kit resistor of this temperature, e.g. "NTC 30 kΩ, 25 °C" for 25.0 °C.
                var temperature = ", " + Param(point, "nominal_value")?.Value.Split('.')[0] + " °C";
                var resistor = result.Descendants("record").FirstOrDefault(r => (string)r.Attribute("type") == "ToolBoxValues"
                                                                                && (Param(r, "resistor_designation")?.Value ?? "").EndsWith(temperature, StringComparison.Ordinal));
                certified = new object[] { Value("certified_value_in_centidegree", reference), Unit("certified_value_unit_centidegree"),
                    new XElement("param", new XAttribute("name", "certified_value_in_resistance"), new XAttribute("type", "decfloat"), resistor == null ? "" : Param(resistor, "certified_value")?.Value) };
            }
            else if (type == "LarsFunctionalTestmVTestPoint")
                certified = new object[] { Value("dmm_value", reference), Unit("dmm_value_unit") };
            else
                certified = new object[] { Value("certified_value", reference), Unit("certified_value_unit") };
            return new XElement("item", new XElement("record", new XAttribute("type", type),
                new XElement("param-list", certified, Value("measured_value", reading), Unit("measured_value_unit"))));
        }

        /// <summary>
        /// A method without import tests the base unit itself: it passes when the instrument has what the test
        /// needs (an EasyMix for the stirrer, the barometric sensor for the pressure test, else the base unit).
        /// </summary>
        private XDocument SelfTest(string code)
        {
            string type;
            bool passed;
            var modules = _instrument.Info.Modules;
            if (code.EndsWith("STR", StringComparison.Ordinal))
            {
                type = "LarsEasyMixStirrerRecord";
                passed = modules.Any(m => m.Name == "EasyMix");
            }
            else if (code.EndsWith("PRSS", StringComparison.Ordinal))
            {
                type = "LarsPressureSensorRecord";
                passed = modules.Any(m => m.Name == "Barometric Pressure Sensor USB");
            }
            else if (code.EndsWith("DIN", StringComparison.Ordinal))
            {
                type = "LarsDigitalInputRecord";
                passed = modules.Any(m => m.Name == _instrument.Info.Type);
            }
            else
            {
                type = "LarsBaseUnitTestRecord";
                passed = modules.Any(m => m.Name == _instrument.Info.Type);
            }

            var record = new XElement("record", new XAttribute("type", type),
                new XElement("param-list",
                    new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), code),
                    new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), "0"),
                    new XElement("param", new XAttribute("name", "finished_date_time"), new XAttribute("type", "datetime"),
                        DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture))));
            SetStatus(Param(record, "overall_status"), passed);
            return new XDocument(new XElement("pdk-db", new XElement("resources", record)));
        }

        /// <summary>The module serial number the import names ("snr"), if any, is one of the connected modules.</summary>
        private bool NamedModuleIsConnected(XDocument import)
        {
            var serialNumber = import.Descendants("param").FirstOrDefault(p => (string)p.Attribute("name") == "snr")?.Value;
            return string.IsNullOrEmpty(serialNumber) || _instrument.Info.Modules.Any(m => m.SerialNumber == serialNumber);
        }

        /// <summary>
        /// The channel the import names ("channel_id"), if any, has a module: an EasyMix for the stirrer test, any
        /// module otherwise.
        /// </summary>
        private bool NamedChannelIsConnected(XDocument import, string code)
        {
            var channel = import.Descendants("param").FirstOrDefault(p => (string)p.Attribute("name") == "channel_id")?.Value;
            if (string.IsNullOrEmpty(channel))
                return true;
            return _instrument.Info.Modules.Any(m => m.Id.ToString(CultureInfo.InvariantCulture) == channel
                                                     && (!code.EndsWith("STR", StringComparison.Ordinal) || m.Name == "EasyMix"));
        }

        private static XElement Param(XElement record, string name)
        {
            var paramList = record.Element("param-list");
            return paramList?.Elements("param").FirstOrDefault(p => (string)p.Attribute("name") == name);
        }

        private static void SetValue(XElement record, string name, string value)
        {
            var param = Param(record, name);
            if (param != null)
                param.Value = value;
        }

        private static void SetStatus(XElement param, bool passed)
        {
            if (param == null)
                return;
            param.Value = passed ? "1" : "0";
            param.SetAttributeValue("reflection", passed ? "kLarsStatusPassed" : "kLarsStatusFailed");
        }

        private static double? Number(XElement param)
        {
            double value;
            return param != null && double.TryParse(param.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
