/*
 * Builds one fixed XML template for a temperature functional test as a LINQ to XML tree and
 * returns it. The tree nests a "pdk-db" root, a "resources" element and a single record of type
 * "LarsTempFunctionalTestRecord". That record's param-list holds, in order: a method id, an
 * overall status, a nested module record, a nested toolbox record with five reference resistor
 * entries, and a sequence of five test parameter records. All values come from literals, and the
 * method reads no fields or arguments, so each call yields the same content.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    using System.Xml.Linq;
    using BaseClasses;

    public partial class XmlTemplates : BaseXmlTemplates
    {
        /// <summary>
        /// Builds a new XDocument on every call from literals alone, with no inputs and no shared
        /// state. Callers may therefore edit or fill in the returned tree, for example by adding
        /// entries to a measured_values sequence or changing a status, without affecting the next
        /// call's result. The method does not validate, save or serialize anything; every later use
        /// of the document is up to the caller.
        /// </summary>
        public XDocument GetAmmCondPhRedoxIonPt1000Xml()
        {
            // The whole tree is one nested constructor expression. Every "param" element carries
            // "name" and "type" attributes, and its value is its text content. Enum params also
            // carry "subtype" and "reflection" attributes, with a numeric text next to the
            // reflection name, and the two must be edited together. Record-typed params wrap a
            // child "record" element that has its own "param-list". Sequence params of records add
            // sequenceType="record" and hold "item" children, each wrapping one record. Decfloat
            // values stay strings exactly as written, so "1000.00" and "1097.350" keep their
            // differing decimal places because nothing here parses them.
            XDocument xDocument = new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                            new XElement("param-list",
                                new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMITpPT"),
                                new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                            new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM pH Redox Ion")
                                        )
                                    )
                                ),

                                new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                            new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Contoso Instruments"),
                                            new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "Meter calibration kit"),

                                            new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                            new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                            new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                            new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),

                                            new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                new XElement("item",
                                                    new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Pt1000, 0 °C"),
                                                            new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_PT1000"), "0"),
                                                            new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "1000.00"),
                                                            new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_1000.08"),
                                                            new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                        )
                                                    )
                                                ),
                                                new XElement("item",
                                                    new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Pt1000, 25 °C"),
                                                            new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_PT1000"), "0"),
                                                            new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "1097.350"),
                                                            new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_1097.424"),
                                                            new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                        )
                                                    )
                                                ),
                                                new XElement("item",
                                                    new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Pt1000, 50 °C"),
                                                            new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_PT1000"), "0"),
                                                            new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "1193.970"),
                                                            new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_1194.038"),
                                                            new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                        )
                                                    )
                                                ),
                                                new XElement("item",
                                                    new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Pt1000, 75 °C"),
                                                            new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_PT1000"), "0"),
                                                            new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "1289.870"),
                                                            new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_1290.044"),
                                                            new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                        )
                                                    )
                                                ),
                                                new XElement("item",
                                                    new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Pt1000, 100 °C"),
                                                            new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_PT1000"), "0"),
                                                            new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "1385.060"),
                                                            new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_1385.213"),
                                                            new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                        )
                                                    )
                                                )
                                            )
                                        )
                                    )
                                ),

                                new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "0.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence")))
                                        )
                                    ),

                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence")))
                                        )
                                    ),

                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "50.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence")))
                                        )
                                    ),

                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "75.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence")))
                                        )
                                    ),

                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "100.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence")))
                                        )
                                    )
                                )
                            ) // end param list
                        ) // end record
                    ) // end node resources
                ) // end node pdk-db
            ); // end document

            // Returns the in-memory document as built, unsaved.
            return xDocument;
        }
    }
}
