/*
 * Builds a fixed XML document for a temperature functional test of one module type. The document
 * holds a reference toolbox with five NTC 30 kΩ resistor values and a matching list of five test
 * steps at 0, 25, 50, 75 and 100 °C. The only method takes no input and constructs a new XDocument
 * on every call, so a caller can fill in or change the result without affecting later calls. Every
 * status in the template starts as failed, and each step's measured values list starts empty,
 * ready to be filled with results.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    public partial class XmlTemplates : BaseXmlTemplates
    {
        /// <summary>
        /// Returns the whole tree as one nested expression. XElement's constructor accepts a mix of
        /// attributes, child elements and text, and the order of the arguments is the order of the
        /// output. Moving an argument therefore moves the matching node in the written XML. The
        /// toolbox values and the test steps are two separate sequences listing the same five
        /// temperatures in the same order. Nothing in this code links them, so adding or removing a
        /// temperature means editing both lists by hand.
        /// </summary>
        public XDocument GetSbDesPhRedoxNtc30kXml()
        {
            // Every value is a param element with a name and a type attribute, and the value
            // itself is kept as text. Enum params also carry a subtype and a reflection name next
            // to their number, so the two must be changed together. Decfloat values are written as
            // strings, so their precision stays exactly as written, for example "10968.60" next to
            // "94966.5". The measured_values params have no sequenceType and no items. The test
            // step sequence sits in the outer param-list, beside module_info and toolbox_info, and
            // is not nested inside the toolbox record.
            return new XDocument
            (
                new XElement("pdk-db", new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                        new XElement("param-list", new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHADBITpNTC"),
                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                new XElement("record", new XAttribute("type", "LarsModule"),
                                    new XElement("param-list", new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "A000001388"),
                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "SB DES pH Redox"))
                                )
                            ),
                            new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                new XElement("record", new XAttribute("type", "LarsToolBox"),
                                    new XElement("param-list", new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_calibkit_meter_51302410"),
                                                        new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "PRIRONOR"),
                                                        new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "ME-51302410"),
                                                        new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "A447"),
                                                        new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "39216"),
                                                        new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "2024-03-26T00:00:00.0000"),
                                                        new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "2026-03-25T00:00:00.0000"),
                                                        new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                            new XElement("item", new XElement("record", new XAttribute("type", "ToolBoxValues"), new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 0 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "94980.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "94966.5"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )),
                                                        new XElement("item", new XElement("record", new XAttribute("type", "ToolBoxValues"), new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "30000.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "30008.8"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )),
                                                        new XElement("item", new XElement("record", new XAttribute("type", "ToolBoxValues"), new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 50 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "10969.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "10968.60"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )),
                                                        new XElement("item", new XElement("record", new XAttribute("type", "ToolBoxValues"), new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 75 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "4528.00"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "4527.81"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )),
                                                        new XElement("item", new XElement("record", new XAttribute("type", "ToolBoxValues"), new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 100 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "2070.00"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "2069.48"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            ))
                                                        )))),
                        new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                            new XElement("item", new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"), new XElement("param-list",
                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "0.0"),
                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                            ))),
                            new XElement("item", new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"), new XElement("param-list",
                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                            ))),
                            new XElement("item", new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"), new XElement("param-list",
                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "50.0"),
                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                            ))),
                            new XElement("item", new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"), new XElement("param-list",
                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "75.0"),
                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                            ))),
                            new XElement("item", new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"), new XElement("param-list",
                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "100.0"),
                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                            ))))))))
            );
        }
    }
}
