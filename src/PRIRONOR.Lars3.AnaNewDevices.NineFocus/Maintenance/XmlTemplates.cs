/*
 * Builds a fixed XML test record for a conductivity functional test on an ammeter module, as part
 * of a partial template class derived from BaseXmlTemplates. The single method takes no input and
 * reads no shared state. It nests records inside a pdk-db/resources root: module details, a
 * toolbox with certified reference values, and one parameter record per nominal test value. Two
 * local arrays are projected with Select into the two sequence parameters, so their entries and
 * order decide how many items each sequence holds.
 */
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    public partial class XmlTemplates : BaseXmlTemplates
    {
        #region Ammeter

        /// <summary>
        /// Returns a complete record with every field preset; nothing varies between calls, and the
        /// status fields start at the kLarsStatusFailed reflection with text 0.
        /// </summary>
        public XDocument GetAmmCondConductivityXml()
        {
            // Each anonymous entry becomes one item record in the toolbox_values sequence, in
            // array order. Nominal and Certified are doubles written with the invariant culture,
            // so the decimal separator is always a dot whatever the machine locale. For example,
            // 1499.68 is written as "1499.68" rather than "1499,68" under a comma-decimal culture,
            // and 1000000.0 is written as "1000000". Designation is copied verbatim into
            // resistor_designation.
            var toolboxValues = new[]
            {
                new { Designation = "Conductivity 10 Ω", Nominal = 10.0, Certified = 9.9995 },
                new { Designation = "Conductivity 150 Ω", Nominal = 150.0, Certified = 150.002 },
                new { Designation = "Conductivity 1.5 kΩ", Nominal = 1500.0, Certified = 1499.68 },
                new { Designation = "Conductivity 15 kΩ", Nominal = 15000.0, Certified = 14999.0 },
                new { Designation = "Conductivity 150 kΩ", Nominal = 150000.0, Certified = 150061.0 },
                new { Designation = "Conductivity 1 MΩ", Nominal = 1000000.0, Certified = 999430.0 },
            };

            // Drives the sequence_func_test_parameters items: six values give six test parameter
            // records, in this order. These are decimals with no fractional digits, so ToString
            // writes "10", "150" and so on. A literal such as 10.0m would keep its scale and be
            // written as "10.0". Nothing ties this array to the Nominal values in toolboxValues,
            // so editing one leaves the other unchanged.
            decimal[] nominalValues =
            {
                10m,
                150m,
                1500m,
                15000m,
                150000m,
                1000000m,
            };

            // Every param element carries name and type attributes. The enum and userenum params
            // also carry subtype and reflection attributes, and their text holds the numeric value
            // paired with that reflection name. Nested records follow the same
            // record/param-list/param shape at each level. Sequence params hold item elements,
            // each wrapping one record, with sequenceType naming the item kind. The Select
            // projections are passed as content, and the XElement constructors enumerate them
            // while the tree is built, so every item exists by the time the document is returned.
            // In each test parameter record, number_of_replicates is 1 and delay is 10. Each
            // record also gets a measured_values sequence that has no sequenceType attribute and
            // no items. module_typ is an empty string, so it produces a param element with no
            // text.
            var xml = new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsCondFunctionalTestRecord"),
                            new XElement("param-list",
                                new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMITcRES"),
                                new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "A000001966"),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                string.Empty)))),
                                new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Seven_Cond/ISFET_Cal_Kit"),
                                            new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "PRIRONOR GmbH"),
                                            new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "ME-51302861"),
                                            new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "S406"),
                                            new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "SCS32493"),
                                            new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "2022-01-17T00:00:00.000"),
                                            new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "2026-11-29T00:00:00.000"),
                                            new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                toolboxValues.Select(tv => new XElement("item",
                                                    new XElement("record",
                                                        new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param",
                                                                new XAttribute("name", "resistor_designation"),
                                                                new XAttribute("type", "string"),
                                                                tv.Designation),
                                                            new XElement("param",
                                                                new XAttribute("name", "temperature_type"),
                                                                new XAttribute("type", "userenum"),
                                                                new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                                new XAttribute("reflection", "eServiceTemperatureType_Auto"),
                                                                "2"),
                                                            new XElement("param",
                                                                new XAttribute("name", "nominal_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                tv.Nominal.ToString(CultureInfo.InvariantCulture)),
                                                            new XElement("param",
                                                                new XAttribute("name", "certified_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                tv.Certified.ToString(CultureInfo.InvariantCulture)),
                                                            new XElement("param",
                                                                new XAttribute("name", "unit"),
                                                                new XAttribute("type", "enum"),
                                                                new XAttribute("subtype", "ECommonUnit"),
                                                                new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                                "27"))))))))),
                                new XElement("param", new XAttribute("name", "sequence_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                    nominalValues.Select(nv => new XElement("item",
                                        new XElement("record",
                                            new XAttribute("type", "LarsCondFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"),
                                                    new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"),
                                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                                    "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"),
                                                    new XAttribute("type", "decfloat"),
                                                    nv.ToString(CultureInfo.InvariantCulture)),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "ECommonUnit"),
                                                    new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                    "27"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"),
                                                    new XAttribute("type", "int"),
                                                    "1"),
                                                new XElement("param", new XAttribute("name", "delay"),
                                                    new XAttribute("type", "int"),
                                                    "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"),
                                                    new XAttribute("type", "sequence"))))))))))));
            // A new XDocument is built on every call, so a caller may edit or fill in the returned
            // tree without changing what later calls return.
            return xml;
        }


        #endregion
    }
}
