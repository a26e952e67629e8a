// Stand-in for the methods of a Cellula cell counter (a G5 instrument, see G5InstrumentSimulator): plugged in as the
// simulator's MethodRunner, it answers the service methods the program runs on it. A slide test counts the PVK test
// slide in the instrument's slot six times; every other test checks one component of the instrument. Results go to the
// USER file system, and a method reports Preparing once its results are written, as a Cellula readies itself for the
// next run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using ServiceInterface;

namespace G5Instrument
{
    /// <summary>
    /// A PVK test slide: its RFID tag names the slide type and holds the certified values.
    /// </summary>
    public class PvkTestSlide
    {
        /// <summary>The slide type, e.g. "PV_Test_Slide_1E6".</summary>
        public string Type { get; set; }

        public string SerialNumber { get; set; }

        public string LotNumber { get; set; }

        /// <summary>The nominal cell concentration (cells/mL).</summary>
        public double NominalConcentration { get; set; }

        /// <summary>The certified cell concentration of this slide (cells/mL).</summary>
        public double ReferenceConcentration { get; set; }

        /// <summary>The tolerance of a count, in percent of the reference concentration.</summary>
        public double TolerancePercent { get; set; } = 10;

        public int ExpiryYear { get; set; }

        public int ExpiryMonth { get; set; }
    }

    /// <summary>
    /// The methods of a simulated Cellula.
    /// </summary>
    public class CellulaMethodRunner
    {
        /// <summary>The method code of the slide tests starts with this; the runs are numbered 1 to 6.</summary>
        public const string SlideTestMethod = "SANCACDPVK";

        /// <summary>The method code of the component tests starts with this, followed by the component.</summary>
        public const string ComponentTestMethod = "SANCACDFT";

        /// <summary>How many times a slide test counts the slide.</summary>
        public const int Counts = 6;

        private readonly G5InstrumentSimulator _instrument;

        public CellulaMethodRunner(G5InstrumentSimulator instrument)
        {
            _instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
        }

        /// <summary>The slide in the instrument's slot; null when the slot is empty.</summary>
        public PvkTestSlide Slide { get; set; }

        /// <summary>
        /// Relative counting error of the instrument: a slide of reference concentration c counts
        /// c * (1 + CountingDeviation), spread by ±0.25 % over the counts. 0 is an instrument in specification.
        /// </summary>
        public double CountingDeviation { get; set; }

        /// <summary>The components whose test fails, named as in the method code (e.g. "FAN", "USB").</summary>
        public HashSet<string> DefectiveComponents { get; } = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>The methods started so far, in order (the method codes).</summary>
        public List<string> MethodsRun { get; } = new List<string>();

        /// <summary>Makes this runner the instrument's method runner.</summary>
        public CellulaMethodRunner Attach()
        {
            _instrument.MethodRunner = Run;
            _instrument.ResultFileSystem = DeviceFileSystem.USER;
            _instrument.ResultState = MethodState.Preparing;
            _instrument.PreparationDuration = TimeSpan.FromMilliseconds(100);
            return this;
        }

        /// <summary>The result files of a method; a method the instrument does not know fails.</summary>
        public IDictionary<string, byte[]> Run(string method, string comment)
        {
            var code = method.Trim();
            lock (MethodsRun)
                MethodsRun.Add(code);
            if (code.StartsWith(SlideTestMethod, StringComparison.Ordinal))
                return CountSlide(code);
            if (code.StartsWith(ComponentTestMethod, StringComparison.Ordinal) && code.Length > ComponentTestMethod.Length)
                return TestComponent(code, code.Substring(ComponentTestMethod.Length));
            throw new NotSupportedException("The instrument has no method " + method + ".");
        }

        /// <summary>
        /// One result file per count, "SANCACDPVKSlide_&lt;n&gt;.xml": the slide data read from its tag, the counted
        /// concentration, its difference to the reference and whether it is within the slide's tolerance.
        /// </summary>
        private IDictionary<string, byte[]> CountSlide(string code)
        {
            var slide = Slide ?? throw new InvalidOperationException("There is no test slide in the slot.");
            var module = _instrument.Info.Modules.FirstOrDefault();
            var files = new Dictionary<string, byte[]>();
            for (var i = 0; i < Counts; i++)
            {
                var counted = Math.Round(slide.ReferenceConcentration * (1 + CountingDeviation) * (1 + (i - 2.5) * 0.001));
                var difference = counted - slide.ReferenceConcentration;
                var passed = Math.Abs(difference) <= slide.TolerancePercent / 100 * slide.ReferenceConcentration;
                var definition = new JsonObject { ["definition"] = new JsonObject { ["test_name"] = slide.Type } };
                var result = new JsonObject
                {
                    ["result"] = new JsonObject
                    {
                        ["test_name"] = slide.Type,
                        ["SERIAL_NUMBER"] = slide.SerialNumber,
                        ["LOT_NUMBER"] = slide.LotNumber,
                        ["NOMINAL_REFERENCE_CONCENTRATION"] = Number(slide.NominalConcentration),
                        ["REFERENCE_CONCENTRATION"] = Number(slide.ReferenceConcentration),
                        ["RFID_TOLERANCE"] = Number(slide.TolerancePercent) + " %",
                        ["TOTAL"] = Number(counted),
                        ["DIFFERENCE_CONCENTRATION"] = Number(difference),
                        ["TOLERANCE"] = Number(slide.TolerancePercent) + " %",
                        ["TIMESTAMP_COMPLETE"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                        ["APP_ALGO_VERSION"] = Property("Setup.Plugin.CellCount.AlgorithmVersion"),
                        ["APP_VERSION"] = Property("Setup.Plugin.CellCount.ApplicationVersion"),
                        ["DEVICE_HARDWARE_VERSION"] = module?.HardwareVersion ?? string.Empty,
                        ["DEVICE_SERIAL_NUMBER"] = module?.SerialNumber ?? string.Empty,
                        ["PLATFORM_VERSION"] = module?.SoftwareVersion ?? string.Empty,
                        ["PVK"] = new JsonObject
                        {
                            ["EXPIRY_DATE"] = new JsonObject { ["YEAR"] = slide.ExpiryYear, ["MONTH"] = slide.ExpiryMonth }
                        }
                    }
                };
                var count = new XElement("record", new XAttribute("type", "CellulaPvkCount"),
                    new XElement("param-list",
                        Param("repetition", "long", (i + 1).ToString(CultureInfo.InvariantCulture)),
                        Param("test_definition", "wstring", definition.ToJsonString()),
                        Param("test_result", "wstring", result.ToJsonString())));
                var record = new XElement("record", new XAttribute("type", "CellulaPvkRun"),
                    new XElement("param-list",
                        Param("method_id", "wstring", code),
                        Param("overall_status", "enum", passed ? "1" : "0"),
                        new XElement("param", new XAttribute("name", "sequence_count"), new XAttribute("type", "sequence"),
                            new XElement("item", count))));
                files["SANCACDPVKSlide_" + i + ".xml"] = Document(record);
            }
            return files;
        }

        /// <summary>
        /// The result file "Result_&lt;method&gt;.xml" of a component test: it passes unless the component is defective.
        /// </summary>
        private IDictionary<string, byte[]> TestComponent(string code, string component)
        {
            var passed = !DefectiveComponents.Contains(component);
            var record = new XElement("record", new XAttribute("type", "CellulaResultRecord"),
                new XElement("param-list",
                    Param("method_id", "wstring", code),
                    new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"),
                        new XAttribute("subtype", "ECellulaStatus"), new XAttribute("reflection", passed ? "PASSED" : "FAILED"), passed ? "1" : "0"),
                    Param("finished_date_time", "datetime", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))));
            return new Dictionary<string, byte[]> { { "Result_" + code + ".xml", Document(record) } };
        }

        private string Property(string path)
        {
            return _instrument.PropertyPaths.Contains(path)
                ? Convert.ToString(_instrument.GetProperty(path), CultureInfo.InvariantCulture)
                : string.Empty;
        }

        private static XElement Param(string name, string type, string value)
        {
            return new XElement("param", new XAttribute("name", name), new XAttribute("type", type), value);
        }

        private static byte[] Document(XElement record)
        {
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("pdk-db", new XElement("resources", record)));
            return Encoding.UTF8.GetBytes(document.Declaration + Environment.NewLine + document.Root);
        }

        private static string Number(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
