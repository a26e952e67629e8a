/*
 * Builds an in-memory XML template for a temperature functional test record, under the root chain
 * pdk-db, resources and record. The record carries the test identity, a module block and a
 * calibration toolbox block with five reference resistor entries. It also carries a sequence of
 * five test points at 0, 25, 50, 75 and 100 degrees. Every value is a literal written in the code,
 * so no state is shared and calls need no order. Each call creates a new document from scratch.
 */
#region

using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

#endregion

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    public partial class XmlTemplates : BaseXmlTemplates
    {
        /// <summary>
        /// Takes no input and reads no fields, so each call yields the same XML tree. Results can
        /// only vary if this code is edited. The status params start at the failed reflection with
        /// value "0". The module_typ param has no value, and every measured_values sequence is
        /// empty. These are the slots a filled-in record would populate. The toolbox entries and
        /// the test points appear in the same order by temperature (0, 25, 50, 75, 100). Adding,
        /// removing or reordering one list without the other breaks that match.
        /// </summary>
        public XDocument GetSbDesNtc30kConductivityXml()
        {
            // Every param states its kind in a "type" attribute (string, enum, userenum, record,
            // sequence, decfloat, int or datetime). Enum params also carry "subtype" and
            // "reflection" attributes next to their numeric text, so a change to one should be
            // matched in the others. Decimal values are stored as text and never parsed here, so
            // their formatting is kept exactly as written. For example, "4528.00" keeps two
            // decimals while "94980.0" keeps one. As a traced pair, the 25 °C resistor has nominal
            // 30000.0 and certified 30010.2, a gap of 10.2 ohm that no code here computes.
            var xml = new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsTempFunctionalTestRecord"),
                            new XElement("param-list",
                                // method id
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"), "SpHADBITcNTC"),

                                // overall status
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"),

                                // module information 
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "A432171003"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"), new XAttribute("type", "string"))))),

                                // toolbox information
                                new XElement("param",
                                    new XAttribute("name", "toolbox_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Meter_Calibration_Kit"),
                                            new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "PRIRONOR GmbH"),
                                            new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "Calibration"),
                                            new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX / Prototype"),
                                            new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "SCS 41258"),
                                            new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "2025-02-06T00:00:00.000"),
                                            new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "2027-02-05T00:00:00.000"),

                                            // toolbox values
                                            new XElement("param",
                                                new XAttribute("name", "toolbox_values"),
                                                new XAttribute("type", "sequence"),
                                                new XAttribute("sequenceType", "record"),
                                                new XElement("item",
                                                    new XElement("record",
                                                        new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param",
                                                                new XAttribute("name", "resistor_designation"),
                                                                new XAttribute("type", "string"), "NTC 30 kΩ, 0 °C"),
                                                            new XElement("param",
                                                                new XAttribute("name", "temperature_type"),
                                                                new XAttribute("type", "userenum"),
                                                                new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                                new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                                "1"
                                                            ),
                                                            new XElement("param",
                                                                new XAttribute("name", "nominal_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "94980.0"),
                                                            new XElement("param",
                                                                new XAttribute("name", "certified_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "94979.8"),
                                                            new XElement("param",
                                                                new XAttribute("name", "unit"),
                                                                new XAttribute("type", "enum"),
                                                                new XAttribute("subtype", "ECommonUnit"),
                                                                new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                                "27")))),
                                                new XElement("item",
                                                    new XElement("record",
                                                        new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param",
                                                                new XAttribute("name", "resistor_designation"),
                                                                new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                            new XElement("param",
                                                                new XAttribute("name", "temperature_type"),
                                                                new XAttribute("type", "userenum"),
                                                                new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                                new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                                "1"
                                                            ),
                                                            new XElement("param",
                                                                new XAttribute("name", "nominal_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "30000.0"),
                                                            new XElement("param",
                                                                new XAttribute("name", "certified_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "30010.2"),
                                                            new XElement("param",
                                                                new XAttribute("name", "unit"),
                                                                new XAttribute("type", "enum"),
                                                                new XAttribute("subtype", "ECommonUnit"),
                                                                new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                                "27")))),
                                                new XElement("item",
                                                    new XElement("record",
                                                        new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param",
                                                                new XAttribute("name", "resistor_designation"),
                                                                new XAttribute("type", "string"), "NTC 30 kΩ, 50 °C"),
                                                            new XElement("param",
                                                                new XAttribute("name", "temperature_type"),
                                                                new XAttribute("type", "userenum"),
                                                                new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                                new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                                "1")
                                                            ,
                                                            new XElement("param",
                                                                new XAttribute("name", "nominal_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "10969.0"),
                                                            new XElement("param",
                                                                new XAttribute("name", "certified_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "10970.3"),
                                                            new XElement("param",
                                                                new XAttribute("name", "unit"),
                                                                new XAttribute("type", "enum"),
                                                                new XAttribute("subtype", "ECommonUnit"),
                                                                new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                                "27")))),
                                                new XElement("item",
                                                    new XElement("record",
                                                        new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param",
                                                                new XAttribute("name", "resistor_designation"),
                                                                new XAttribute("type", "string"), "NTC 30 kΩ, 75 °C"),
                                                            new XElement("param",
                                                                new XAttribute("name", "temperature_type"),
                                                                new XAttribute("type", "userenum"),
                                                                new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                                new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                                "1"
                                                            )
                                                            ,
                                                            new XElement("param",
                                                                new XAttribute("name", "nominal_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "4528.00"),
                                                            new XElement("param",
                                                                new XAttribute("name", "certified_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "4528.78"),
                                                            new XElement("param",
                                                                new XAttribute("name", "unit"),
                                                                new XAttribute("type", "enum"),
                                                                new XAttribute("subtype", "ECommonUnit"),
                                                                new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                                "27")))),
                                                new XElement("item",
                                                    new XElement("record",
                                                        new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param",
                                                                new XAttribute("name", "resistor_designation"),
                                                                new XAttribute("type", "string"), "NTC 30 kΩ, 100 °C"),
                                                            new XElement("param",
                                                                new XAttribute("name", "temperature_type"),
                                                                new XAttribute("type", "userenum"),
                                                                new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                                new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                                "1"
                                                            )
                                                            ,
                                                            new XElement("param",
                                                                new XAttribute("name", "nominal_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "2070.00"),
                                                            new XElement("param",
                                                                new XAttribute("name", "certified_value"),
                                                                new XAttribute("type", "decfloat"),
                                                                "2069.87"),
                                                            new XElement("param",
                                                                new XAttribute("name", "unit"),
                                                                new XAttribute("type", "enum"),
                                                                new XAttribute("subtype", "ECommonUnit"),
                                                                new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                                "27")))))))),

                                // LarsTempFunctionalTestParameters
                                new XElement("param",
                                    new XAttribute("name", "sequence_temp_func_test_parameters"),
                                    new XAttribute("type", "sequence"),
                                    new XAttribute("sequenceType", "record"),
                                    new XElement("item",
                                        new XElement("record",
                                            new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param",
                                                    new XAttribute("name", "test"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "EStatus"),
                                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                                    "0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value"),
                                                    new XAttribute("type", "decfloat"),
                                                    "0.0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value_unit"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "ECommonUnit"),
                                                    new XAttribute("reflection", "eCommonUnit_Centigrade"),
                                                    "23"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "number_of_replicates"),
                                                    new XAttribute("type", "int"),
                                                    "1"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "delay"),
                                                    new XAttribute("type", "int"),
                                                    "10"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "measured_values"),
                                                    new XAttribute("type", "sequence")
                                                )))),
                                    new XElement("item",
                                        new XElement("record",
                                            new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param",
                                                    new XAttribute("name", "test"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "EStatus"),
                                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                                    "0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value"),
                                                    new XAttribute("type", "decfloat"),
                                                    "25.0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value_unit"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "ECommonUnit"),
                                                    new XAttribute("reflection", "eCommonUnit_Centigrade"),
                                                    "23"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "number_of_replicates"),
                                                    new XAttribute("type", "int"),
                                                    "1"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "delay"),
                                                    new XAttribute("type", "int"),
                                                    "10"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "measured_values"),
                                                    new XAttribute("type", "sequence")
                                                )))),
                                    new XElement("item",
                                        new XElement("record",
                                            new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param",
                                                    new XAttribute("name", "test"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "EStatus"),
                                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                                    "0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value"),
                                                    new XAttribute("type", "decfloat"),
                                                    "50.0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value_unit"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "ECommonUnit"),
                                                    new XAttribute("reflection", "eCommonUnit_Centigrade"),
                                                    "23"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "number_of_replicates"),
                                                    new XAttribute("type", "int"),
                                                    "1"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "delay"),
                                                    new XAttribute("type", "int"),
                                                    "10"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "measured_values"),
                                                    new XAttribute("type", "sequence")
                                                )))),
                                    new XElement("item",
                                        new XElement("record",
                                            new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param",
                                                    new XAttribute("name", "test"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "EStatus"),
                                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                                    "0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value"),
                                                    new XAttribute("type", "decfloat"),
                                                    "75.0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value_unit"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "ECommonUnit"),
                                                    new XAttribute("reflection", "eCommonUnit_Centigrade"),
                                                    "23"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "number_of_replicates"),
                                                    new XAttribute("type", "int"),
                                                    "1"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "delay"),
                                                    new XAttribute("type", "int"),
                                                    "10"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "measured_values"),
                                                    new XAttribute("type", "sequence")
                                                )))),
                                    new XElement("item",
                                        new XElement("record",
                                            new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param",
                                                    new XAttribute("name", "test"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "EStatus"),
                                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                                    "0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value"),
                                                    new XAttribute("type", "decfloat"),
                                                    "100.0"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "nominal_value_unit"),
                                                    new XAttribute("type", "enum"),
                                                    new XAttribute("subtype", "ECommonUnit"),
                                                    new XAttribute("reflection", "eCommonUnit_Centigrade"),
                                                    "23"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "number_of_replicates"),
                                                    new XAttribute("type", "int"),
                                                    "1"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "delay"),
                                                    new XAttribute("type", "int"),
                                                    "10"
                                                ),
                                                new XElement("param",
                                                    new XAttribute("name", "measured_values"),
                                                    new XAttribute("type", "sequence")))))))))));
            // Returns the document just built; nothing else holds a reference to it, so callers
            // may change it without affecting later calls.
            return xml;
        }
    }
}
